/*
 * Calls OnPostDeserialization on each visited object, passing this visitor, so each object can
 * reach ScriptCount and ScriptsRecompiled. It also collects every BrokenElementPlaceholder into
 * BrokenElements. Nothing clears the collection, so one instance gathers placeholders from every
 * graph it walks.
 */
using System.ComponentModel;
using IxdaLio.Utility;

namespace IxdaLio.DrariRix
{
	/// <summary>
	///		Post Deserialization Visitor class.
	/// </summary>
	[Description("Post Deserialization Visitor class.")]
	public class PostDeserializationVisitor : BaseVisitor
	{
		/// <summary>
		///		The collection of broken elements (place-holder elements).
		/// </summary>
		[Description("The collection of broken elements (place-holder elements).")]
		private SimpleElementCollection brokenElements = new SimpleElementCollection();

		/// <summary>
		/// Set through the ScriptCount property; this class itself never changes it.
		/// </summary>
		[Description("The number of scripts in the system at time of deserialization.")]
		private int scriptCount = 0;

		[Description("The flag to determine if the scripts were recompiled.")]
		private bool scriptsRecompiled = false;

		/// <summary>
		///		The number of broken elements (place-holder elements).
		/// </summary>
		[Description("The number of broken elements (place-holder elements).")]
		public SimpleElementCollection BrokenElements
		{
			get
			{
				return brokenElements;
			}
		}

		[Description("The number of scripts in the system at time of deserialization.")]
		public int ScriptCount
		{
			get
			{
				return scriptCount;
			}
			set
			{
				scriptCount = value;
			}
		}

		[Description("The flag to determine if the scripts were recompiled.")]
		public bool ScriptsRecompiled
		{
			get
			{
				return scriptsRecompiled;
			}
			set
			{
				scriptsRecompiled = value;
			}
		}

		/// <summary>
		///		Visits the given object.
		/// </summary>
		[Description("Visits the given object.")]
		public override bool VisitObject(BaseObject baseObject)
		{
			// Runs before the placeholder check, so placeholders also get their
			// post-deserialization call.
			baseObject.OnPostDeserialization(this);

			if (baseObject is BrokenElementPlaceholder)
			{
				brokenElements.Add((baseObject as Element));
			}

			return true;
		}
	}
}
