using System;
using System.Collections;
using System.ComponentModel;
using IxdaLio.Serialization;
using IxdaLio.DrariRix.Geometry2D;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Represents abstract class that defines base implementation for layout engines
	/// that arrange the elements of a container.
	/// </summary>
	public abstract class LayoutEngineBase : ILayoutEngine, IReferenceSerialization
	{
		private IElementContainer						container;
		[Description("The deserializing flag for deserialization.")]
		private bool									deserializing;
		/// <summary>
		/// Set when LayoutElements was called while the engine was paused; the layout then runs on Resume.
		/// </summary>
		private bool									layoutRequestedDuringPause;
		/// <summary>
		/// Set when the connections of the laid out elements need to be validated after layout.
		/// </summary>
		private bool									needToValidateConnections;
		[Description("The unique object ID for the object.")]
		private Guid									objectId = Guid.Empty;
		/// <summary>
		/// Counts nested Pause calls. The engine counts as paused while this is above zero.
		/// </summary>
		private int										pauseCounter;
		private bool									validateConnections = true;
		private bool									validatingConnection;

		/// <summary>
		/// Occurs after any object property value has been changed.
		/// </summary>
		[Description("The PropertyChanged event, raised after any object property value has been changed.")]
		public event PropertyChangedEventHandler		PropertyChanged;
		/// <summary>
		/// Occurs when an object property value is about to be changed.
		/// </summary>
		[Description("The PropertyChanging event, raised when any object property value is about to be changed.")]
		public event PropertyChangedEventHandler		PropertyChanging;

		/// <summary>
		/// Initializes a new instance of the LayoutEngineBase class.
		/// </summary>
		protected LayoutEngineBase()
		{
			objectId = Guid.NewGuid();
		}
		/// <summary>
		/// Initializes a new instance of the LayoutEngineBase class.
		/// </summary>
		/// <param name="container">Container the layout engine belongs to.</param>
		protected LayoutEngineBase(IElementContainer container)
		{
			if (container == null)
				throw new ArgumentNullException("container");

			objectId = Guid.NewGuid();
			this.container = container;
		}
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="archive">The archive used to deserialize the object.</param>
		[Description("Constructor.")]
		protected LayoutEngineBase(StructuredDeserializationArchive archive)
		{
		}

		#region ILayoutEngine explicit members
		void ILayoutEngine.AddElement(IElementContainer container, Element element)
		{
			OnAddElement(container, element);
		}
		ILayoutEngine ILayoutEngine.Clone(IElementContainer container)
		{
			// Cloning needs a public constructor taking an IElementContainer; without one the
			// clone is null. Subclasses copy their settings in CloneInternals.
			System.Reflection.ConstructorInfo ctr = GetType().GetConstructor(new Type[] { typeof(IElementContainer) });
			if (ctr == null)
				return null;

			ILayoutEngine layoutEngine = ctr.Invoke(new object[] { container }) as ILayoutEngine;
			CloneInternals(layoutEngine);
			return layoutEngine;
		}
		void ILayoutEngine.CompleteContextMenu(IList activeObjects, ContextMenuContext context, Point2D interactiveLogicalLocation, System.Windows.Forms.ContextMenu menu)
		{
			OnCompleteContextMenu(activeObjects, context, interactiveLogicalLocation, menu);
		}
		void ILayoutEngine.ContainerLayoutDirectionChanged()
		{
			OnContainerLayoutDirectionChanged();
		}
		void ILayoutEngine.ContainerSizeChanged()
		{
			OnContainerSizeChanged();
		}
		void ILayoutEngine.ContainerSpacingChanged()
		{
			OnContainerSpacingChanged();
		}
		void ILayoutEngine.ElementPropertyChanged(Element element, PropertyChangedEventArgs e)
		{
			OnElementPropertyChanged(element, e);
		}
		void ILayoutEngine.ElementsConnected(Element element, Element connectedElement, ConnectionPoint changedConnectionPoint, PlugPoint changedPlugPoint, PlugPoint affectedPlugPoint)
		{
			OnElementsConnected(element, connectedElement, changedConnectionPoint, changedPlugPoint, affectedPlugPoint);
		}
		void ILayoutEngine.ElementsDisconnected(Element element, Element connectedElement, ConnectionPoint changedConnectionPoint, PlugPoint changedPlugPoint, PlugPoint affectedPlugPoint)
		{
			OnElementsDisconnected(element, connectedElement, changedConnectionPoint, changedPlugPoint, affectedPlugPoint);
		}
		void ILayoutEngine.ElementSizePositionChanged(Element element)
		{
			OnElementSizePositionChanged(element);
		}
		void ILayoutEngine.ElementVisibilityChanged(Element element)
		{
			OnElementVisibilityChanged(element);
		}
		void ILayoutEngine.RemoveElement(IElementContainer container, Element element)
		{
			OnRemoveElement(container, element);
		}
		void ILayoutEngine.UpdateElements(IElementContainer container)
		{
			OnUpdateElements(container);
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Lays out the elements of the container. While the engine is paused the request is
		/// remembered and carried out by the outermost Resume.
		/// </summary>
		public void LayoutElements()
		{
			if (IsPaused)
			{
				layoutRequestedDuringPause = true;
				return;
			}
			layoutRequestedDuringPause = false;
			if (Container == null)
				return;

			OnLayoutElements();
		}
		/// <summary>
		/// Pauses the object. Paused object does not lay out elements for performance reasons.
		/// Resume needs to be called to end pause state.
		/// </summary>
		public virtual void Pause()
		{
			// Events fire only on the 0 to 1 transition.
			bool raiseEvents = (pauseCounter == 0);
			if (raiseEvents)
				RaisePropertyChangingEvent("IsPaused");

			pauseCounter++;

			if (raiseEvents)
				RaisePropertyChangedEvent("IsPaused");
		}
		/// <summary>
		/// Resumes paused object. A layout requested while paused is carried out now.
		/// </summary>
		public virtual void Resume()
		{
			if (pauseCounter == 0)
				throw new Exception("Engine has to be paused before getting resumed");

			bool raiseEvents = (pauseCounter == 1);
			if (raiseEvents)
				RaisePropertyChangingEvent("IsPaused");

			// The counter is lowered first, so the pending layout below is not queued again.
			pauseCounter--;

			if (raiseEvents)
			{
				if (layoutRequestedDuringPause)
					LayoutElements();
				RaisePropertyChangedEvent("IsPaused");
			}
		}
		/// <summary>
		/// Deserializes the object using the given archive.
		/// </summary>
		/// <param name="archive">The archive used to deserialize the object.</param>
		[Description("Deserializes the object using the given archive.")]
		public virtual void Deserialize(StructuredDeserializationArchive archive)
		{
			// Fields are read in the order Serialize writes them.
			archive.ReadVersion((byte)1, (byte)0, (byte)0, (byte)0);

			this.objectId = archive.ReadGuid();
			this.container = archive.ReadObject() as IElementContainer;
			this.validateConnections = archive.ReadBoolean();
		}
		/// <summary>
		/// Serializes the object using the given archive.
		/// </summary>
		/// <param name="archive">The archive used to serialize the object.</param>
		[Description("Serializes the object using the given archive.")]
		public virtual void Serialize(StructuredSerializationArchive archive)
		{
			archive.WriteVersion((byte)1, (byte)0, (byte)0, (byte)0);
			archive.Write(this.objectId);
			archive.WriteObject(this.container);
			archive.Write(this.validateConnections);
		}
		#endregion

		#region Protected methods
		/// <summary>
		/// Configures the given shallow copy cloned from this object.
		/// </summary>
		/// <param name="shallowCopy">A copy made through the engine's container constructor.</param>
		protected virtual void CloneInternals(ILayoutEngine shallowCopy)
		{
			LayoutEngineBase target = shallowCopy as LayoutEngineBase;
			if (target != null)
				target.validateConnections = this.validateConnections;
		}
		/// <summary>
		/// Called after a new element has been added to the container.
		/// </summary>
		protected virtual void OnAddElement(IElementContainer container, Element element)
		{
		}
		/// <summary>
		/// Called when a context menu is being completed.
		/// </summary>
		protected virtual void OnCompleteContextMenu(IList activeObjects, ContextMenuContext context, Point2D interactiveLogicalLocation, System.Windows.Forms.ContextMenu menu)
		{
		}
		/// <summary>
		/// Called after the container's layout direction has been changed.
		/// </summary>
		protected virtual void OnContainerLayoutDirectionChanged()
		{
		}
		/// <summary>
		/// Called after the container's size has been changed.
		/// </summary>
		protected virtual void OnContainerSizeChanged()
		{
		}
		/// <summary>
		/// Called after the container's spacing has been changed.
		/// </summary>
		protected virtual void OnContainerSpacingChanged()
		{
		}
		/// <summary>
		/// Called after the element's property has been changed.
		/// </summary>
		protected virtual void OnElementPropertyChanged(Element element, PropertyChangedEventArgs e)
		{
		}
		/// <summary>
		/// Called after two elements have been connected in the container.
		/// </summary>
		protected virtual void OnElementsConnected(Element element, Element connectedElement, ConnectionPoint changedConnectionPoint, PlugPoint changedPlugPoint, PlugPoint affectedPlugPoint)
		{
		}
		/// <summary>
		/// Called after two elements have been disconnected in the container.
		/// </summary>
		protected virtual void OnElementsDisconnected(Element element, Element connectedElement, ConnectionPoint changedConnectionPoint, PlugPoint changedPlugPoint, PlugPoint affectedPlugPoint)
		{
		}
		/// <summary>
		/// Called after element's size or position has been changed.
		/// </summary>
		protected virtual void OnElementSizePositionChanged(Element element)
		{
		}
		/// <summary>
		/// Called after an element has been shown or hidden.
		/// </summary>
		protected virtual void OnElementVisibilityChanged(Element element)
		{
		}
		/// <summary>
		/// Called to lay out the elements of the container.
		/// </summary>
		protected abstract void OnLayoutElements();
		/// <summary>
		/// Called after an object property value has been changed.
		/// </summary>
		protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			if (!Deserializing && PropertyChanged != null)
				PropertyChanged(this, e);
		}
		/// <summary>
		/// Called before an object property value is about to be changed.
		/// </summary>
		protected virtual void OnPropertyChanging(PropertyChangedEventArgs e)
		{
			if (!Deserializing && PropertyChanging != null)
				PropertyChanging(this, e);
		}
		/// <summary>
		/// Called after an element has been removed from the container.
		/// </summary>
		protected virtual void OnRemoveElement(IElementContainer container, Element element)
		{
		}
		/// <summary>
		/// Called when the engine needs to re-read the elements of the container.
		/// </summary>
		protected virtual void OnUpdateElements(IElementContainer container)
		{
		}
		/// <summary>
		/// Raises PropertyChanged event for specified property.
		/// </summary>
		/// <param name="propertyName">Name of the changed property.</param>
		protected void RaisePropertyChangedEvent(string propertyName)
		{
			OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
		}
		/// <summary>
		/// Raises PropertyChanging event for specified property.
		/// </summary>
		/// <param name="propertyName">Name of the property about to change.</param>
		protected void RaisePropertyChangingEvent(string propertyName)
		{
			OnPropertyChanging(new PropertyChangedEventArgs(propertyName));
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets the owning container of the object.
		/// </summary>
		[Browsable(false)]
		[Hookable(false)]
		public IElementContainer Container
		{
			get { return container; }
		}
		/// <summary>
		/// Gets the description of the layout engine.
		/// </summary>
		[Browsable(false)]
		public abstract string Description
		{
			get;
		}
		/// <summary>
		/// Gets the deserializing flag for the object.
		/// </summary>
		[Browsable(false)]
		[Description("The deserializing flag for the object.")]
		public bool Deserializing
		{
			get { return deserializing; }
			set { deserializing = value; }
		}
		/// <summary>
		/// Gets a value indicating whether the object is paused.
		/// </summary>
		[Browsable(false)]
		public bool IsPaused
		{
			get { return pauseCounter > 0; }
		}
		/// <summary>
		/// Gets the layout direction of the container.
		/// </summary>
		protected virtual LayoutDirection LayoutDirection
		{
			get
			{
				if (Container == null)
					return LayoutDirection.TopToBottom;
				return Container.LayoutDirection;
			}
		}
		/// <summary>
		/// Gets the name of the layout engine.
		/// </summary>
		[Browsable(false)]
		public abstract string Name
		{
			get;
		}
		/// <summary>
		/// Gets or sets a value indicating whether connections need to be validated after layout.
		/// </summary>
		[Browsable(false)]
		protected bool NeedToValidateConnections
		{
			get { return needToValidateConnections; }
			set { needToValidateConnections = value; }
		}
		/// <summary>
		/// Gets the unique object ID for the object.
		/// </summary>
		[Browsable(false)]
		[Description("The unique object ID for the object.")]
		public Guid ObjectId
		{
			get { return objectId; }
		}
		/// <summary>
		/// Gets the page the object belongs to.
		/// </summary>
		[Hookable(false)]
		protected Page Page
		{
			get
			{
				if (Container is Page)
					return Container as Page;
				else if (Container is Element)
					return (Container as Element).Page;
				return null;
			}
		}
		/// <summary>
		/// Gets the distance the engine keeps between the elements: the container's spacing between elements.
		/// </summary>
		[Browsable(false)]
		public Size2D RecommendedDistance
		{
			get { return Container.Spacing.BetweenElements; }
		}
		/// <summary>
		/// Signals whether this engine validates all connections after layout is done. When not set,
		/// only connectors not yet attached by the layout are plugged in.
		/// </summary>
		[Browsable(true)]
		[Category("Behavior")]
		[Description("Signals whether this engine will validate all connections after layout is done.")]
		[DefaultValue(true)]
		[Recordable(true)]
		public bool ValidateConnections
		{
			get { return validateConnections; }
			set
			{
				if (validateConnections != value)
				{
					RaisePropertyChangingEvent("ValidateConnections");
					validateConnections = value;
					RaisePropertyChangedEvent("ValidateConnections");
				}
			}
		}
		/// <summary>
		/// Gets or sets a value indicating whether the engine is re-plugging connectors, so that the
		/// connection notifications it causes are ignored.
		/// </summary>
		[Browsable(false)]
		protected bool ValidatingConnection
		{
			get { return validatingConnection; }
			set { validatingConnection = value; }
		}
		#endregion
	}
}
