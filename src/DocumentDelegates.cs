namespace IxdaLio.DrariRix
{
	using System;

	/// <summary>Handles the mouse events of the diagram objects.</summary>
	public delegate void DiagramMouseEventHandler(object sender, DiagramMouseEventArgs e);

	/// <summary>Handles the drag and drop events of the diagram objects.</summary>
	public delegate void DiagramDragEventHandler(object sender, DiagramDragEventArgs e);

	/// <summary>Handles the rendering events (Drawing..., Draw...Complete).</summary>
	public delegate void RenderEventHandler(object sender, RenderEventArgs e);

	/// <summary>Lets a caller filter the elements of a page before they are drawn.</summary>
	public delegate void FilterElementRenderingHandler(IRenderEngine engine, Page page, SimpleElementCollection elements);

	/// <summary>Handles the Timer event of a base object.</summary>
	public delegate void TimerEventHandler(object sender, TimerEventArgs e);

	/// <summary>Handles the Broadcasted event of an element.</summary>
	public delegate void BroadcastedEventHandler(object sender, BroadcastedEventArgs e);

	/// <summary>Handles the Bubbled event of a base object.</summary>
	public delegate void BubbledEventHandler(object sender, BubbledEventArgs e);

	/// <summary>Handles the static Document.BrokenElementsDeserialized event.</summary>
	public delegate void BrokenElementsDeserializedHandler(object sender, BrokenElementsDeserializedArgs e);

	/// <summary>Handles the CollectionEditingStatusChanged event of the collections.</summary>
	public delegate void CollectionEditingStatusChangedEventHandler(object sender, CollectionEditingStatusChangedEventArgs e);

	/// <summary>Handles the connection events (Connecting, Connected, Disconnecting, Disconnected).</summary>
	public delegate void ConnectivityEventHandler(object sender, ConnectivityEventArgs e);

	/// <summary>Handles the GenerateUniqueObjectName event of a base object.</summary>
	public delegate void GenerateUniqueObjectNameEventHandler(object sender, GenerateUniqueObjectNameEventArgs e);

	/// <summary>Handles the events that stop and restart the recording of actions.</summary>
	public delegate void ChangeRecordingEventHandler(object sender, ChangeRecordingEventArgs e);
}
