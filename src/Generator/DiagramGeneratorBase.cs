using System;
using System.Data;
using System.Text;
using System.Data.OleDb;
using System.Reflection;
using System.ComponentModel;
using System.Collections;
using System.Data.SqlClient;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

using IxdaLio.DrariRix.Actions;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Library;

namespace IxdaLio.DrariRix.Generator
{
	public abstract class DiagramGeneratorBase : Component, IDiagramGenerator
	{
		private bool boundToDataSource = false;
		private ILayoutEngine layoutEngine = null;
		private Margins2DExtended margins = Margins2DExtended.Empty;
		private LibraryDatabase libraryDatabase;
		private Hashtable resolvedLocalTemplates = new Hashtable();

		public  abstract		bool			DataBind();
		public  abstract		bool			Generate(IElementContainer container);

		/// <summary>
		/// The AfterLayout event, raised after laying out the generated diagramming elements 
		/// using the engine specified in GenerateAndLayout method. 
		/// </summary>
		[Description("The AfterLayout event, raised after laying out the generated diagramming elements using the engine specified in GenerateAndLayout method.")]
		[Category("Layout")]
		public event GeneratorLayoutEventHandler			AfterLayout;

		/// <summary>
		/// The BeforeLayout event, raised before laying out the generated diagramming elements 
		/// using the engine specified in GenerateAndLayout method.
		/// </summary>
		[Category("Layout")]
		[Description("The BeforeLayout event, raised before laying out the generated diagramming elements using the engine specified in GenerateAndLayout method.")]
		public event GeneratorLayoutEventHandler			BeforeLayout;

		/// <summary>
		/// The PropertyChanged event, raised after any object property value has been changed.
		/// </summary>
		[Description("The PropertyChanged event, raised after any object property value has been changed.")]
		public event PropertyChangedEventHandler			PropertyChanged;

		/// <summary>
		/// The PropertyChanging event, raised when any object property value is about to be changed.
		/// </summary>
		[Description("The PropertyChanging event, raised when any object property value is about to be changed.")]
		public event PropertyChangedEventHandler			PropertyChanging;

		/// <summary>
		/// Constructor.
		/// </summary>
		protected DiagramGeneratorBase()
		{
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					// The binding is reset before the template cache is dropped. base.Dispose runs
					// in finally so the component is released even if the reset throws.
					this.ResetDataBind();
					if (this.resolvedLocalTemplates != null)
					{
						this.resolvedLocalTemplates.Clear();
						this.resolvedLocalTemplates = null;
					}
				}
			}
			finally
			{
				base.Dispose (disposing);
			}

		}

		/// <summary>
		/// Searches in a fixed order: first by name (ignoring case), then the first auto-increment
		/// column, then the first column of the given type. Returns null when nothing matches. The
		/// list must hold only DataColumn items.
		/// </summary>
		protected static DataColumn FindMember(ArrayList dataSourceMembers, string memberName, bool isAutoIncrement, Type memberType)
		{
			// first try getting by name
			if (memberName != null && memberName.Length > 0)
			{
				foreach (DataColumn c in dataSourceMembers)
				{
					if (string.Compare(c.ColumnName, memberName, true) == 0)
					{
						return c;
					}
				}
			}

			// try the auto-increment member next
			if (isAutoIncrement)
			{
				foreach (DataColumn c in dataSourceMembers)
				{
					if (c.AutoIncrement)
					{
						return c;
					}
				}
			}

			// finally try getting by type
			if (memberType != null)
			{
				foreach (DataColumn c in dataSourceMembers)
				{
					if (c.DataType == memberType)
					{
						return c;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Adjusts the given diagram container size (if Page then the current active Page) to fit
		/// all of it's contents from top-left corner to bottom-right.
		/// </summary>
		/// <param name="container">The container whose size is adjusted.</param>
		protected virtual void FitContainerSizeToContents(IElementContainer container)
		{
			Page page = container as Page;
			ElementContainer elem = container as ElementContainer;

			if (page != null)
			{
				// Margins is the value stored by the last GenerateAndLayout call. Containers that
				// are neither a Page nor an ElementContainer are left unchanged.
				PageFunctionality.FitPageSizeToContents(page, this.Margins);
			}
			else if (elem != null)
			{
				elem.NormalizeBoundingRectangle(false);
			}
		}

		/// <summary>
		/// Calls the <see cref="GenerateAndLayout(IElementContainer, string, bool, Margins2DExtended)"/> function
		/// passing a new Page of a newly instantiated Document object as the target IElementContainer instance.
		/// The call passes true under the fitContainerSizeToContents parameter and margins of half the
		/// spacing between elements.
		/// </summary>
		/// <param name="registeredLayoutEngine">The layout engine name on which to perform the layout operation.</param>
		/// <returns>The generated <see cref="Document"/> when the operation succeeds, otherwise <c>null</c>.</returns>
		/// <exception cref="ArgumentException">If the specified engine name doesn't match a registered layout engine name.</exception>
		public Document GenerateAndLayout(string registeredLayoutEngine)
		{
			Document document = new Document();
			document.ActivePageIndex = document.Pages.Add(new Page());
			Page page = document.ActivePage;
			// With a spacing of 20 by 10, the margins are 10, 5, 10, 5, which is half the gap
			// between elements on each side.
			if (this.GenerateAndLayout(page, registeredLayoutEngine, true,
				new Margins2DExtended(page.Spacing.BetweenElements.Width / 2, page.Spacing.BetweenElements.Height / 2,
				page.Spacing.BetweenElements.Width / 2, page.Spacing.BetweenElements.Height / 2)))
			{
				return document;
			}
			else
			{
				// On failure the new document is disposed and null is returned, so callers get
				// either a finished document or nothing.
				document.Dispose();
				return null;
			}
		}

		/// <summary>
		/// Generates the diagram based on the current data source and layouts it using the given engine.
		/// </summary>
		/// <param name="container">The target container in which the generator will create the diagramming elements.</param>
		/// <param name="layoutEngine">The layout engine on which to perform the layout operation.</param>
		/// <param name="fitContainerSizeToContents">A flag that indicates whether to fit the container size to contents.</param>
		/// <returns><c>true</c> when the operation succeeds, otherwise <c>false</c>.</returns>
		/// <exception cref="ArgumentNullException">If the specified engine name is <c>null</c>.</exception>
		/// <exception cref="ArgumentException">If the specified layout engine is not created to the same container.</exception>
		public bool GenerateAndLayout(IElementContainer container, ILayoutEngine layoutEngine, bool fitContainerSizeToContents)
		{
			// Only a Page gets default margins of half the element spacing. Other containers use
			// empty margins, which FitContainerSizeToContents does not use for them.
			if (container is Page)
			{
				return this.GenerateAndLayout(container, layoutEngine, fitContainerSizeToContents,
					new Margins2DExtended(container.Spacing.BetweenElements.Width / 2, container.Spacing.BetweenElements.Height / 2,
					container.Spacing.BetweenElements.Width / 2, container.Spacing.BetweenElements.Height / 2));
			}
			else
			{
				return this.GenerateAndLayout(container, layoutEngine, fitContainerSizeToContents, Margins2DExtended.Empty);
			}
		}

		/// <summary>
		/// Generates the diagram based on the current data source and layouts it using the engine that
		/// corresponds to the given engine name.
		/// </summary>
		/// <param name="container">The target container in which the generator will create the diagramming elements.</param>
		/// <param name="registeredLayoutEngine">The layout engine name on which to perform the layout operation.</param>
		/// <param name="fitContainerSizeToContents">A flag that indicates whether to fit the container size to contents.</param>
		/// <returns><c>true</c> when the operation succeeds, otherwise <c>false</c>.</returns>
		/// <exception cref="ArgumentException">If the specified engine name doesn't match a registered layout engine name.</exception>
		public bool GenerateAndLayout(IElementContainer container, string registeredLayoutEngine, bool fitContainerSizeToContents)
		{
			if (container is Page)
			{
				return this.GenerateAndLayout(container, registeredLayoutEngine, fitContainerSizeToContents,
					new Margins2DExtended(container.Spacing.BetweenElements.Width / 2, container.Spacing.BetweenElements.Height / 2,
					container.Spacing.BetweenElements.Width / 2, container.Spacing.BetweenElements.Height / 2));
			}
			else
			{
				return this.GenerateAndLayout(container, registeredLayoutEngine, fitContainerSizeToContents, Margins2DExtended.Empty);
			}
		}

		/// <summary>
		/// Generates the diagram based on the current data source and layouts it using the given engine.
		/// </summary>
		/// <param name="container">The target container in which the generator will create the diagramming elements.</param>
		/// <param name="layoutEngine">The layout engine on which to perform the layout operation.</param>
		/// <param name="fitContainerSizeToContents">A flag that indicates whether to fit the container size to contents.</param>
		/// <param name="margins">A <see cref="Margins2DExtended"/> object that represents the inset margins from the container borders onto the diagramming area.</param>
		/// <returns><c>true</c> when the operation succeeds, otherwise <c>false</c>.</returns>
		/// <exception cref="ArgumentNullException">If the specified engine name is <c>null</c>.</exception>
		/// <exception cref="ArgumentException">If the specified layout engine is not created to the same container.</exception>
		public bool GenerateAndLayout(IElementContainer container, ILayoutEngine layoutEngine, bool fitContainerSizeToContents, Margins2DExtended margins)
		{
			if (layoutEngine == null)
				throw new ArgumentNullException("layoutEngine");

			// The engine must have been created for this very container, because it lays out that
			// container's elements.
			if (layoutEngine.Container != container)
				throw new ArgumentException("Given layout engine must be associated with the given container.", "layoutEngine");

			if (margins == null)
				throw new ArgumentNullException("margins");

			// The engine is held only for the duration of this call. RaiseBeforeLayoutEvent and
			// RaiseAfterLayoutEvent read it, and GeneratorLayoutEventArgs throws when it is null.
			// This means those two methods work only while this call is running.
			this.layoutEngine = layoutEngine;
			this.margins = margins;

			// Layout runs between BeginUpdate and EndUpdate, so the container sees the whole
			// result as one update. Fitting comes after EndUpdate so that it measures the final
			// positions.
			container.BeginUpdate(true, false, true);

			bool ok = false;
			try
			{
				try
				{
					ok = this.Generate(container);

					if (ok)
					{
						// The events are raised only when Generate succeeds. BeforeLayout handlers
						// therefore see the generated elements before they are placed.
						this.RaiseBeforeLayoutEvent();
						this.Layout(layoutEngine);
						this.RaiseAfterLayoutEvent();
					}
				}
				finally
				{
					// Ended even when generation or layout throws, so the engines do not stay paused.
					container.EndUpdate(true, false, true);
				}

				if (ok & fitContainerSizeToContents)
				{
					this.FitContainerSizeToContents(container);
				}
			}
			finally
			{
				this.layoutEngine = null;
			}
			
			return ok;
		}

		/// <summary>
		/// Generates the diagram based on the current data source and layouts it using the engine that
		/// corresponds to the given engine name.
		/// </summary>
		/// <param name="container">The target container in which the generator will create the diagramming elements.</param>
		/// <param name="registeredLayoutEngine">The layout engine name on which to perform the layout operation.</param>
		/// <param name="fitContainerSizeToContents">A flag that indicates whether to fit the container size to contents.</param>
		/// <param name="margins">A <see cref="Margins2DExtended"/> object that represents the inset margins from the container borders onto the diagramming area.</param>
		/// <returns><c>true</c> when the operation succeeds, otherwise <c>false</c>.</returns>
		/// <exception cref="ArgumentException">If the specified engine name doesn't match a registered layout engine name.</exception>
		public bool GenerateAndLayout(IElementContainer container, string registeredLayoutEngine, bool fitContainerSizeToContents, Margins2DExtended margins)
		{
			ILayoutEngine engine = LayoutEngines.CreateEngineInstance(registeredLayoutEngine, container);
			if (engine == null)
			{
				throw new ArgumentException("Failed to instantiate a layout engine under the given '" + registeredLayoutEngine + "' name", "registeredLayoutEngine");
			}

			// default the page engine if it's null
			if ( container is Page && (container as Page).LayoutEngine == null )
			{
				(container as Page).LayoutEngine = engine;
			}
			// default the element container engine if it's null
			else if ( container is ElementContainer && (container as ElementContainer).LayoutEngine == null )
			{
				(container as ElementContainer).LayoutEngine = engine;
			}

			return this.GenerateAndLayout(container, engine, fitContainerSizeToContents, margins);
		}

		/// <summary>
		/// Returns the columns or properties of the first record set found. The list is empty for a
		/// null source, an unknown type, or any exception, because all errors are swallowed.
		/// </summary>
		public static ArrayList GetDataSourceMembers(object dataSource)
		{
			ArrayList members = new ArrayList();

			if (dataSource != null)
			{
				try
				{
					// for IDataSource object try an empty select to get the actual object
					if (dataSource.GetType().GetInterface("IDataSource") != null)
					{
						try
						{
							MethodInfo selectMethod = dataSource.GetType().GetMethod("Select");
							if (selectMethod != null)
							{
								if (selectMethod.GetParameters().Length == 1)
								{
									ConstructorInfo selectArgsConst = dataSource.GetType().GetInterface("IDataSource").Assembly.GetType("System.Web.UI.DataSourceSelectArguments", true).GetConstructor(new Type[]{});
									dataSource = selectMethod.Invoke(dataSource, new object[]{selectArgsConst.Invoke(new object[]{})});
								}
								else
								{
									dataSource = selectMethod.Invoke(dataSource, new object[]{});
								}
							}
						}
						catch{}
					}

					DataTable table = null;
					DataTable schemaTable = null;
				
					if (dataSource is DataTable)
					{
						table = (DataTable)dataSource;
					}
					else if (dataSource is DataView)
					{
						table = ((DataView)dataSource).Table;
					}
					else if (dataSource is DataSet && ((DataSet)dataSource).Tables.Count > 0)
					{
						// Only the first table of a DataSet is used.
						table = ((DataSet)dataSource).Tables[0];
					}
					else if (dataSource is DataViewManager && ((DataViewManager)dataSource).DataSet.Tables.Count > 0)
					{
						table = ((DataViewManager)dataSource).DataSet.Tables[0];
					}
					else if (dataSource is IDataAdapter)
					{
						if (dataSource is OleDbDataAdapter)
						{
							table = new DataTable();
							table = ((OleDbDataAdapter)dataSource).FillSchema(table, SchemaType.Mapped);
						}
						else if (dataSource is SqlDataAdapter)
						{
							table = new DataTable();
							table = ((SqlDataAdapter)dataSource).FillSchema(table, SchemaType.Mapped);
						}
					}
					else if (dataSource is IDataReader)
					{
						schemaTable = (dataSource as IDataReader).GetSchemaTable();
					}
					else if (dataSource is IDbCommand)
					{
						IDbCommand cmd = (dataSource as IDbCommand);
						// This runs the command, so it has side effects on the database. A schema
						// is taken only when at least one row comes back, so an empty result
						// yields no members.
						if (cmd.Connection != null)
						{
							cmd.Connection.Open();
							IDataReader reader = null;
							if (cmd is OleDbCommand)
							{
								reader = (cmd as OleDbCommand).ExecuteReader();
							}
							else if (cmd is SqlCommand)
							{
								reader = (cmd as SqlCommand).ExecuteReader();
							}
							if (reader != null && reader.Read())
							{
								schemaTable = reader.GetSchemaTable();
							}
							if (reader != null)
							{
								reader.Close();
							}
							cmd.Connection.Close();
						}
					}

					if (table != null)
					{
						members.AddRange(table.Columns);
					}
					else if (schemaTable != null)
					{
						// Each schema row becomes a detached DataColumn. The casts assume the
						// standard schema columns are present and not null, and a failed cast ends
						// up in the outer catch.
						for (int i=0; i < schemaTable.Rows.Count; i++)
						{
							DataRow row = schemaTable.Rows[i];
							DataColumn col = new DataColumn();
							
							col.ColumnName = (string)row["ColumnName"];
							col.DataType = (Type)row["DataType"];
							col.ReadOnly = (bool)row["IsReadOnly"];
							col.Unique = (bool)row["IsUnique"];
							col.AutoIncrement = (bool)row["IsAutoIncrement"];
							col.AllowDBNull = (bool)row["AllowDBNull"];

							members.Add(col);
						}
					}

					// ITypedList is checked only when no table or schema was found. Its property
					// list is the whole answer, so the method returns here.
					if (members.Count == 0 && table == null && dataSource is ITypedList)
					{
						foreach (PropertyDescriptor prop in (dataSource as ITypedList).GetItemProperties(null))
						{
							DataColumn col = new DataColumn();
							col.ColumnName = prop.Name;
							col.DataType = prop.PropertyType;
							members.Add(col);
						}
						return members;
					}

					if (members.Count == 0 && table == null && dataSource is IEnumerable)
					{
						// Members come from the first item's properties only. An empty sequence,
						// or an enumerator that does not support Reset, throws, and the outer
						// catch then leaves the list empty.
						IEnumerator eEnum = (dataSource as IEnumerable).GetEnumerator();
						eEnum.Reset();
						eEnum.MoveNext();

						foreach (PropertyDescriptor prop in TypeDescriptor.GetProperties(eEnum.Current))
						{
							DataColumn col = new DataColumn();
							col.ColumnName = prop.Name;
							col.DataType = prop.PropertyType;
							members.Add(col);
						}
					}
				}
				catch
				{
				}
			}

			return members;
		}

		public virtual object GetDataSourceMemberValue(object entry, string memberName)
		{
			if (entry == null)
			{
				return null;
			}

			// assume failure and return the entry itself when the member can't be resolved
			object currValue = entry;

			if (entry is DataRow)
			{
				DataRow row = entry as DataRow;

				if (memberName != null && memberName.Length > 0)
				{
					// process by name first
					if (row.Table.Columns.Contains(memberName))
					{
						return row[memberName];
					}

					// otherwise process by index
					try
					{
						// A name that is not a column is tried as a column index, so "2" reads the
						// third column. Indexes out of range leave the entry as the result.
						int i = int.Parse(memberName);
						if (i >= 0 && i < row.Table.Columns.Count)
						{
							currValue = row[i];
						}
					}
					catch (FormatException) {}

					return currValue;
				}
				else
				{
					// An empty member name reads the first column.
					return row[0];
				}
			}
			else if (entry is DataRowView)
			{
				DataRowView rowView = entry as DataRowView;

				if (memberName != null && memberName.Length > 0)
				{
					// process by name first
					if (rowView.DataView.Table.Columns.Contains(memberName))
					{
						return rowView[memberName];
					}

					// otherwise process by index
					try
					{
						int i = int.Parse(memberName);
						if (i >= 0 && i < rowView.DataView.Table.Columns.Count)
						{
							currValue = rowView[i];
						}
					}
					catch (FormatException) {}
					
					return currValue;
				}
				else
				{
					return rowView[0];
				}
			}
			else if ( entry is IDataRecord )
			{
				IDataRecord record = entry as IDataRecord;

				if (memberName != null && memberName.Length > 0)
				{
					// process by name first
					bool useName = false;

					// A name starting with a digit skips the lookup by name and is treated only as
					// an index. Lookup by name signals a miss with IndexOutOfRangeException.
					if (!char.IsNumber(memberName, 0))
					{
						try
						{
							currValue = record[memberName];
							useName = true;
						}
						catch (IndexOutOfRangeException) {}
					}

					if (useName)
					{
						return currValue;
					}

					// otherwise process by index
					try
					{
						int i = int.Parse(memberName);
						return record[i];
					}
					catch (FormatException)
					{
						return currValue;
					}
					catch (IndexOutOfRangeException)
					{
						return currValue;
					}
				}
				else
				{
					return record[0];
				}
			}
			else
			{			
				if (memberName != null && memberName.Length > 0)
				{
					// process by name by iteration
					PropertyDescriptor prop = TypeDescriptor.GetProperties(entry).Find(memberName, true);
					if (prop != null)
					{
						currValue = prop.GetValue(entry);
					}
				}
				return currValue;
			}
		}

		public string GetFormattedText(object entry, string format)
		{
			// An empty or null format gives an empty string, not the entry's value.
			if (format == null || format.Length == 0)
			{
				return string.Empty;
			}

			StringBuilder result = new StringBuilder();

			while (format.Length > 0)
			{
				// find starting brace
				int startOffset = format.IndexOf("{");
				if (startOffset < 0)
				{
					result.Append(format);
					break;
				}
				result.Append(format.Substring(0, startOffset));
				startOffset += 1;

				// find ending brace
				int endOffset = format.IndexOf("}", startOffset);
				if (endOffset < 0)
				{
					result.Append(format);
					break;
				}

				// The statement is the text between the braces, such as "Price:C2". A comma is
				// checked before a colon, so "Name,10:X" yields the member "Name".
				string statement = format.Substring(startOffset, endOffset - startOffset);
				string memberName = string.Empty;

				// get member name, if there is formatting then skip it
				if (statement.IndexOf(",") != -1)
				{
					memberName = statement.Substring(0, statement.IndexOf(","));
				}
				else if (statement.IndexOf(":") != -1)
				{
					memberName = statement.Substring(0, statement.IndexOf(":"));
				}
				else
				{
					memberName = statement;
				}

				// An unknown member is written back as "{member}" and its format part is dropped.
				// A known member whose value is null adds nothing to the output.
				if (this.HasDataSourceMember(entry, memberName))
				{
                    object value = GetDataSourceMemberValue(entry, memberName);
					if (value != null)
					{
						// The member name is swapped for the index 0 so the remaining alignment or
						// format part is kept for string.Format. For example, "Price:C2" becomes
						// "{0:C2}", and "Name,10" becomes "{0,10}".
						statement = statement.Replace(memberName, "{0") + "}";
                        result.Append(string.Format(statement, value));
					}
				}
				else
				{
					result.Append("{");
					result.Append(memberName);
					result.Append("}");
				}

				// move on to the rest of the text
				format = format.Substring(endOffset + 1);
			}

			return result.ToString();
		}

		/// <summary>
		/// This follows the same rules as GetDataSourceMemberValue, so GetFormattedText only asks
		/// for values this method accepts. Null entries and empty names are never members.
		/// </summary>
		public virtual bool HasDataSourceMember(object entry, string memberName)
		{
			if (entry == null || memberName == null || memberName.Length == 0)
			{
				return false;
			}

			if (entry is DataRow)
			{
				DataRow row = entry as DataRow;
				if (row.Table.Columns.Contains(memberName))
				{
					return true;
				}

				try
				{
					int i = int.Parse(memberName);
					if (i >= 0 && i < row.Table.Columns.Count)
					{
						return true;
					}
				}
				catch (FormatException) {}
			}
			else if (entry is DataRowView)
			{
				DataRowView rowView = entry as DataRowView;
				if (rowView.DataView.Table.Columns.Contains(memberName))
				{
					return true;
				}
				
				try
				{
					int i = int.Parse(memberName);
					if (i >= 0 && i < rowView.DataView.Table.Columns.Count)
					{
						return true;
					}
				}
				catch (FormatException) {}
			}
			else if ( entry is IDataRecord  )
			{
				IDataRecord record = entry as IDataRecord;

				// This reads the value itself to test whether it exists, because IDataRecord has
				// no lookup that does not throw.
				if (!char.IsNumber(memberName, 0))
				{
					try
					{
						object value = record[memberName];
						return true;
					}
					catch (IndexOutOfRangeException) { }
				}
				
				try
				{
					int i = int.Parse(memberName);
					object value = record[i];
					return true;

				}
				catch (FormatException) { }
				catch (IndexOutOfRangeException) { }
			}
			else
			{
				return (TypeDescriptor.GetProperties(entry).Find(memberName, true) != null);
			}

			return false;
		}

		/// <summary>
		/// Override this to run extra steps around the engine. It is called only with the engine
		/// checked by GenerateAndLayout.
		/// </summary>
		protected virtual void Layout(ILayoutEngine layoutEngine)
		{
			layoutEngine.LayoutElements();
		}

		protected virtual void OnAfterLayout(GeneratorLayoutEventArgs e)
		{
			if (this.AfterLayout != null)
			{
				this.AfterLayout(this, e);
			}
		}

		protected virtual void OnBeforeLayout(GeneratorLayoutEventArgs e)
		{
			if (this.BeforeLayout != null)
			{
				this.BeforeLayout(this, e);
			}
		}

		protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, e);
			}
		}

		protected virtual void OnPropertyChanging(PropertyChangedEventArgs e)
		{
			if (this.PropertyChanging != null)
			{
				this.PropertyChanging(this, e);
			}
		}

		/// <summary>
		/// Creates a <see cref="GeneratorLayoutEventArgs"/> object and passes it to the <see cref="OnAfterLayout(GeneratorLayoutEventArgs)"/> method.
		/// </summary>
		protected void RaiseAfterLayoutEvent()
		{
			GeneratorLayoutEventArgs e = new GeneratorLayoutEventArgs(this.LayoutEngine);
			this.OnAfterLayout(e);
		}

		/// <summary>
		/// Creates a <see cref="GeneratorLayoutEventArgs"/> object and passes it to the <see cref="OnBeforeLayout(GeneratorLayoutEventArgs)"/> method.
		/// </summary>
		protected void RaiseBeforeLayoutEvent()
		{
			GeneratorLayoutEventArgs e = new GeneratorLayoutEventArgs(this.LayoutEngine);
			this.OnBeforeLayout(e);
		}

		/// <summary>
		/// Creates a <see cref="PropertyChangedEventArgs"/> object and passes it to the <see cref="OnPropertyChanged(PropertyChangedEventArgs)"/> method.
		/// </summary>
		protected void RaisePropertyChangedEvent(string propertyName)
		{
			PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
			this.OnPropertyChanged(e);
		}

		/// <summary>
		/// Creates a <see cref="PropertyChangedEventArgs"/> object and passes it to the <see cref="OnPropertyChanging(PropertyChangedEventArgs)"/> method.
		/// </summary>
		protected void RaisePropertyChangingEvent(string propertyName)
		{
			PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
			this.OnPropertyChanging(e);
		}

		/// <summary>
		/// Prepares the diagram generator to the next datasource binding.
		/// </summary>
		public virtual void ResetDataBind()
		{
			// Clear the bound data source flag
			this.boundToDataSource = false;
		}

		/// <summary>
		/// Resolves the name of the given element type name.
		/// </summary>
		/// <param name="elementType">The diagramming element type name.</param>
		/// <param name="container">The target diagramming element container.</param>
		/// <returns>If succeeded then returns a <see cref="Template"/> or an <see cref="Element"/> instance, otherwise returns <c>null</c>.</returns>
		protected virtual object ResolveElementTypeName(string elementType, IElementContainer container)
		{
			if (elementType != null && elementType.Length > 0)
			{
				object objType = null;

				// Use Hashtable for faster caching of already resolved templates per Generator instance
				if (resolvedLocalTemplates.Contains(elementType))
					return (objType = resolvedLocalTemplates[elementType]);

				LibraryDatabase db = this.LibraryDatabase;
				if (db != null && db.TemplateObjects.Contains(elementType))
				{
					Template tmp = db.GetTemplate(elementType);
					resolvedLocalTemplates[elementType] = tmp;
					return tmp;
				}

				// The type name is matched ignoring case, and a missing type gives null instead of
				// throwing. A type that is not an Element also gives null.
				objType = System.Type.GetType(elementType, false, true);

				if (objType != null)
					return Activator.CreateInstance(objType as Type) as Element;
			}

			return null;
		}

		protected bool BoundToDataSource
		{
			get { return this.boundToDataSource; }
			set { this.boundToDataSource = value; }
		}

		/// <summary>
		/// The interface exposes the binding flag as read-only, while derived generators can set
		/// it.
		/// </summary>
		bool IDiagramGenerator.BoundToDataSource
		{
			get { return this.BoundToDataSource; }
		}

		protected ILayoutEngine LayoutEngine
		{
			get { return this.layoutEngine; }
		}

		[Category("Generation")]
		[Browsable(false)]
		[Description("The library database that contains the templates that can be used in generating diagramming elements that represent data entries retrieved from the data source.")]
		public virtual LibraryDatabase LibraryDatabase
		{
			get
			{
				return this.libraryDatabase;
			}
			set
			{
				// Changing the library does not clear templates that are already resolved, so
				// cached names keep pointing to the templates found earlier.
				if (this.libraryDatabase != value)
				{
					this.libraryDatabase = value;
				}
			}
		}
		
		protected Margins2DExtended Margins
		{
			get { return this.margins; }
		}
	}
	
	/// <summary>
	/// The <see cref="EventArgs"/> class that is passed to the BeforeLayout or AfterLayout event handlers of the <see cref="DiagramGeneratorBase"/> class instances.
	/// </summary>
	public class GeneratorLayoutEventArgs : EventArgs
	{
		private ILayoutEngine engine;

		/// <summary>
		/// The private constructor makes sure every instance carries a non-null engine.
		/// </summary>
		private GeneratorLayoutEventArgs()
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="engine">The interface to the layout engine that will be used in layouting the generated element.</param>
		public GeneratorLayoutEventArgs(ILayoutEngine engine)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			this.engine = engine;
		}

		[Description("The ILayoutEngine object which represents the layout engine that is employed by diagram generator.")]
		public ILayoutEngine Engine
		{
			get { return this.engine; }
		}
	}
}
