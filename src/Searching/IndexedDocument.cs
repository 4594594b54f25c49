using System;
using System.Collections;
using System.Xml;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix.Searching
{
	/// <summary>Indexed Xml document</summary>
	public sealed class IndexedDocument
	{
		private XmlDocument xmlDocument;
		/// <summary>
		/// Maps XmlNode to BaseObject using reference identity. Nodes with no entry are skipped by
		/// Find and yield null from FindSingleObject.
		/// </summary>
		private Hashtable mapXmlNodeToBaseObject = new Hashtable();

		#region Methods
		/// <summary>Finds and counts all BaseObjects using the specified search expression.</summary>
		/// <param name="searchExpression">A XPath query.</param>
		/// <returns>Number of objects found.</returns>
		public int Count(string searchExpression)
		{
			return this.Find(searchExpression).Count;
		}

		/// <summary>Finds and counts all BaseObjects using the specified search expression.</summary>
		/// <param name="searchExpression">A XPath query.</param>
		/// <param name="typeOfObjectsToBeReturned">Objects with the specified type.</param>
		/// <param name="includeObjectOfDerivedTypes">
		///		<b>true</b> if objects of derived types should be include, <b>false</b> if only objects on the exact specified type should be returned.
		/// </param>
		/// <returns>Number of objects found.</returns>
		public int Count(string searchExpression, Type typeOfObjectsToBeReturned, bool includeObjectOfDerivedTypes)
		{
			ArrayList objectsFound = this.Find(searchExpression, typeOfObjectsToBeReturned, includeObjectOfDerivedTypes);
			return objectsFound == null ? 0 : objectsFound.Count;
		}

		/// <summary>Finds and counts all BaseObjects using the specified search expression.</summary>
		/// <param name="searchExpression">A XPath query.</param>
		/// <param name="types">Objects with the specified type.</param>
		/// <param name="includeObjectOfDerivedTypes">
		///		<b>true</b> if objects of derived types should be include, <b>false</b> if only objects on the exact specified type should be returned.
		/// </param>
		/// <returns>Number of objects found.</returns>
		public int Count(string searchExpression, Type[] types, bool includeObjectOfDerivedTypes)
		{
			ArrayList objectsFound = Find(searchExpression, types, includeObjectOfDerivedTypes);
			return objectsFound == null ? 0 : objectsFound.Count;
		}

		/// <summary>Searches the document model using the specified search expression.</summary>
		/// <param name="searchExpression">A XPath query.</param>
		/// <returns><see cref="ArrayList"/> of all <see cref="BaseObject"/> found else an empty <see cref="ArrayList"/>.</returns>
		public ArrayList Find(string searchExpression)
		{
			ArrayList objectFound = new ArrayList();

			if (xmlDocument != null)
			{
				// An invalid XPath makes SelectNodes throw; only a missing document is turned into
				// an empty result.
				XmlNodeList xmlNodeList = xmlDocument.SelectNodes(searchExpression);

				foreach (XmlNode xmlNode in xmlNodeList)
				{
					BaseObject baseObject = (BaseObject)mapXmlNodeToBaseObject[xmlNode];

					if (baseObject != null)
					{
						objectFound.Add(baseObject);
					}
				}
			}

			return objectFound;
		}

		/// <summary>Searches the document model using the specified search expression.</summary>
		/// <param name="searchExpression">A XPath query.</param>
		/// <param name="typeOfObjectsToBeReturned">Objects with the specified type.</param>
		/// <param name="includeObjectsOfDerivedType">
		///		<b>true</b> if objects of derived types should be include, <b>false</b> if only objects on the exact specified type should be returned.
		/// </param>
		/// <returns><see cref="ArrayList"/> of the <see cref="BaseObject"/> found with that type else an empty <see cref="ArrayList"/>.</returns>
		public ArrayList Find(string searchExpression, Type typeOfObjectsToBeReturned, bool includeObjectsOfDerivedType)
		{
			return Find(searchExpression, new Type[] { typeOfObjectsToBeReturned }, includeObjectsOfDerivedType);
		}

		/// <summary>Searches the document model using the specified search expression.</summary>
		/// <param name="searchExpression">A XPath query.</param>
		/// <param name="types">Objects with the specified type.</param>
		/// <param name="includeObjectOfDerivedTypes">
		///		<b>true</b> if objects of derived types should be include, <b>false</b> if only objects on the exact specified type should be returned.
		/// </param>
		/// <returns><see cref="ArrayList"/> of the <see cref="BaseObject"/> found with one of the types else an empty <see cref="ArrayList"/>.</returns>
		public ArrayList Find(string searchExpression, Type[] types, bool includeObjectOfDerivedTypes)
		{
			ArrayList objectFound = new ArrayList();
			SearchForType[] typeSearches = new SearchForType[types.Length];
			for (int i = 0; i < types.Length; i++)
			{
				typeSearches[i] = new SearchForType(types[i], includeObjectOfDerivedTypes);
			}

			foreach (BaseObject baseObject in Find(searchExpression))
			{
				foreach (SearchForType typeSearch in typeSearches)
				{
					if (typeSearch.Match(baseObject))
					{
						objectFound.Add(baseObject);
						break;
					}
				}
			}

			return objectFound;
		}

		/// <summary>Performes a search on the document model using the specified search expression.</summary>
		/// <param name="searchExpression">The search expression to be used when performing the search.</param>
		/// <returns>The first matching object, null if no matching object was found.</returns>
		public BaseObject FindSingleObject(string searchExpression)
		{
			if (xmlDocument == null)
			{
				return null;
			}
			XmlNode xmlNode = xmlDocument.SelectSingleNode(searchExpression);
			if (xmlNode == null)
			{
				return null;
			}
			// A node without a mapped object yields null here, which makes HasObject return false.
			return (BaseObject)mapXmlNodeToBaseObject[xmlNode];
		}

		/// <summary>Determines if search on model using the specified search expression would be successful.</summary>
		/// <param name="searchExpression">Search expression that should be checked.</param>
		/// <returns><b>true</b> if the search expression would yield a matching model object, otherwise <b>false</b>.</returns>
		public bool HasObject(string searchExpression)
		{
			return FindSingleObject(searchExpression) != null;
		}

		/// <summary>Loads the index for the document.</summary>
		/// <param name="document">Document to load index for.</param>
		/// <returns>Boolean if the method succeeds.</returns>
		public bool Load(Document document)
		{
			if (document == null)
			{
				throw new ArgumentNullException("document");
			}
			mapXmlNodeToBaseObject.Clear();
			xmlDocument = new XmlDocument();
			AddNode(xmlDocument, document);
			return true;
		}

		/// <summary>Adds the node of an object and of all its children to the index.</summary>
		/// <param name="parentNode">Node the object's node is appended to.</param>
		/// <param name="baseObject">Object to add.</param>
		private void AddNode(XmlNode parentNode, BaseObject baseObject)
		{
			// A collection gets no node of its own: its items are nested in its owner's node, so
			// that a path reads /Document/Page/ElementEllipse.
			XmlNode xmlNode = parentNode;
			if (!(baseObject is BaseObjectCollection))
			{
				XmlElement xmlElement = xmlDocument.CreateElement(XmlConvert.EncodeLocalName(baseObject.GetType().Name));
				xmlElement.SetAttribute("Name", baseObject.Name);
				parentNode.AppendChild(xmlElement);
				mapXmlNodeToBaseObject[xmlElement] = baseObject;
				xmlNode = xmlElement;
			}

			int typeCount = baseObject.GetSupportedChildTypeCount();
			for (int typeI = 0; typeI < typeCount; typeI++)
			{
				Type childType = baseObject.GetSupportedChildType(typeI);
				int childCount = baseObject.GetChildCount(childType);
				for (int childI = 0; childI < childCount; childI++)
				{
					AddNode(xmlNode, baseObject.GetChild(childI, childType));
				}
			}
		}
		#endregion
	}
}
