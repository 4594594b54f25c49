using System;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// How a group changes the location and size of its elements when it is resized.
	/// </summary>
	public enum ResizeChildren
	{
		None,
		NoChange,
		Scale,
		Reposition,
		NoChangeXRepositionY,
		NoChangeXScaleY,
		RepositionXNoChangeY,
		RepositionXScaleY,
		ScaleXNoChangeY,
		ScaleXRepositionY
	}

	/// <summary>
	/// How an element changes when its parent group is resized; UseParentSettings takes the
	/// group's <see cref="ResizeChildren"/> value.
	/// </summary>
	public enum ResizeInGroup
	{
		UseParentSettings,
		NoChange,
		Scale,
		Reposition,
		NoChangeXRepositionY,
		NoChangeXScaleY,
		RepositionXNoChangeY,
		RepositionXScaleY,
		ScaleXNoChangeY,
		ScaleXRepositionY
	}

	/// <summary>
	/// The mouse cursor shown over an element.
	/// </summary>
	public enum CursorStyle
	{
		Default,
		Arrow,
		Cross,
		Hand,
		Help,
		IBeam,
		No,
		SizeAll,
		WaitCursor
	}

	/// <summary>
	/// The parts an object is stored in (see BaseObject.Parts and DirtyParts): the object info
	/// part, and the separate visual data part of an element.
	/// </summary>
	[Flags]
	public enum ObjectPart
	{
		ObjectInfo = 1,
		Visual = 2
	}
}
