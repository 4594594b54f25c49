namespace IxdaLio.DrariRix
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;

	/// <summary>
	/// <b>RenderGraphicsState</b> class allows to save and restore
	/// state of graphics object.
	/// </summary>
	public class RenderGraphicsState : IRenderGraphicsState, ICloneable, IDisposable
	{
		private bool disposed; // indicates whether the object has been disposed

		private FillProperties externalFillProperties; // external fill properties
		// these properties were associated with fill properties before call to SaveFillProperties was made 

		private OutlineProperties externalOutlineProperties; // external outline properties
		// these properties were associated with outline properties before call to SaveOutlineProperties was made

		private TextProperties externalTextProperties;	// external text properties
		// these properties were associated with text properties before call to SaveTextProperties was made

		private FillMode fillMode; // fillMode value of RenderGraphics at the time the state was saved

		private LayerFilter filter; // contains desired filter

		private IRenderGraphics graphics; // reference to graphics object stored at construction time

		private FillProperties localFillProperties; // local fill properties - stored copy of the properties pased to SaveFillProperties method

		private OutlineProperties localOutlineProperties; // local outline properties - stored copy of the properties passed to SaveOutlineProperties method

		private TextProperties localTextProperties;	// local text properties - stored copy of the properties passed to SaveTextProperties method

		private bool needRestoreFillProperties; // indicates that fill properties were changed and thus need to be restored

		private bool needRestoreOutlineProperties; // indicates that outline properties were changed and thus need to be restored

		private bool needRestoreTextProperties;	// indicates that text properties were changed and thus need to be restored

		private float opacity; // contains desired opacity

		private PointF origin; // contains desired origin

		private RectangleF renderArea; // contains desired render area

		private bool renderShadow; // contains desired flag indicating whether to draw shadows

		private SizeF shadowOffset;	// contains desired shadow

		private System.Drawing.Drawing2D.Matrix transform;	// contains desired transform

		private double zoomLevel; // contains desired zoom level

		/// <summary>
		/// Pools are shared by all instances, so every get and release is done under a lock on the
		/// pool.
		/// </summary>
		private static FillPropertiesPool FillPropertiesPool = new FillPropertiesPool();

		private static OutlinePropertiesPool OutlinePropertiesPool = new OutlinePropertiesPool();

		private static TextPropertiesPool TextPropertiesPool = new TextPropertiesPool();

		#region Lifetime

		private RenderGraphicsState()
		{
		}

		public RenderGraphicsState(IRenderGraphics graphics)
		{
			this.graphics = graphics;
		}

		#endregion

		#region Public

		public virtual object Clone()
		{
			// The clone takes its own pooled copies of the saved properties and its own transform,
			// so each state releases only what it owns.
			RenderGraphicsState state = (RenderGraphicsState)this.MemberwiseClone();
			if (localTextProperties != null)
			{
				lock(TextPropertiesPool)
				{
					state.localTextProperties = TextPropertiesPool.GetObject();
				}
				localTextProperties.CopyLocalValue(state.localTextProperties);
				state.HookSavedTextProperties();
			}
			if (localFillProperties != null)
			{
				lock(FillPropertiesPool)
				{
					state.localFillProperties = FillPropertiesPool.GetObject();
				}
				localFillProperties.CopyLocalValue(state.localFillProperties);
				state.HookSavedFillProperties();
			}
			if (localOutlineProperties != null)
			{
				lock(OutlinePropertiesPool)
				{
					state.localOutlineProperties = OutlinePropertiesPool.GetObject();
				}
				localOutlineProperties.CopyLocalValue(state.localOutlineProperties);
				state.HookSavedOutlineProperties();
			}
			if (transform != null)
				state.transform = transform.Clone();
			return state;
		}

		/// <summary>
		/// Unhooks each saved property object before returning it to its pool, so pooled objects
		/// keep no handler from this state. Repeated calls do nothing.
		/// </summary>
		public void Dispose()
		{
			if (!disposed)
			{
				if (localTextProperties != null)
				{
					UnhookSavedTextProperties();
					lock(TextPropertiesPool)
					{
						TextPropertiesPool.ReleaseObject(localTextProperties, true);
					}
					localTextProperties = null;
				}

				if (localFillProperties != null)
				{
					UnhookSavedFillProperties();
					lock(FillPropertiesPool)
					{
						FillPropertiesPool.ReleaseObject(localFillProperties, true);
					}
					localFillProperties = null;
				}
				if (localOutlineProperties != null)
				{
					UnhookSavedOutlineProperties();
					lock(OutlinePropertiesPool)
					{
						OutlinePropertiesPool.ReleaseObject(localOutlineProperties, true);
					}
					localOutlineProperties = null;
				}

				if (transform != null)
				{
					transform.Dispose();
					transform = null;
				}
			}
			disposed = true;
		}
		#endregion

		#region Private
		private void HookSavedFillProperties()
		{
			if (localFillProperties != null)
				localFillProperties.ValueChanged += new StylePropertyValueChangedEventHandler(OnSavedFillPropertiesValueChanged);
		}

		private void HookSavedOutlineProperties()
		{
			if (localOutlineProperties != null)
				localOutlineProperties.ValueChanged += new StylePropertyValueChangedEventHandler(OnSavedOutlinePropertiesValueChanged);
		}

		private void HookSavedTextProperties()
		{
			if (localTextProperties != null)
				localTextProperties.ValueChanged += new StylePropertyValueChangedEventHandler(OnSavedTextPropertiesValueChanged);
		}

		private void OnSavedFillPropertiesValueChanged(object source, StylePropertyValueChangedEventArgs e)
		{
			needRestoreFillProperties = true;
		}

		private void OnSavedOutlinePropertiesValueChanged(object source, StylePropertyValueChangedEventArgs e)
		{
			needRestoreOutlineProperties = true;
		}
		
		private void OnSavedTextPropertiesValueChanged(object source, StylePropertyValueChangedEventArgs e)
		{
			needRestoreTextProperties = true;
		}
		#endregion

		#region IRenderGraphicsState Members

		public void RestoreFillProperties()
		{
			// Restores when the saved copy changed since saving or the graphics now points to a
			// different external source.
			if (needRestoreFillProperties || externalFillProperties != Graphics.FillProperties.ExternalSource)
			{
				Graphics.FillProperties.SetExternalSource(externalFillProperties, false);
				localFillProperties.CopyLocalValue(Graphics.FillProperties);
				needRestoreFillProperties = false;
			}
		}

		public void RestoreOutlineProperties()
		{
			if (needRestoreOutlineProperties || externalOutlineProperties != Graphics.OutlineProperties.ExternalSource)
			{
				Graphics.OutlineProperties.SetExternalSource(externalOutlineProperties, false);
				localOutlineProperties.CopyLocalValue(Graphics.OutlineProperties);
				needRestoreOutlineProperties = false;
			}
		}
		
		public virtual void RestoreState()
		{
			// Only the graphics reference is checked; restoring properties that were never saved
			// is not guarded here.
			if (this.Graphics == null)
			{
				throw new System.Exception("This object does not have any stored state info");
			}

			// Properties are restored in reverse of the order SaveState saves them.
			RestoreTextProperties();
			RestoreOutlineProperties();
			RestoreFillProperties();
			Graphics.Filter = filter;
			Graphics.Transform = transform;
			Graphics.FillMode = fillMode;
			Graphics.RenderShadow = renderShadow;
			Graphics.ShadowOffset = shadowOffset;
			Graphics.Origin = origin;
			Graphics.ZoomLevel = zoomLevel;
			Graphics.RenderArea = renderArea;
			Graphics.Opacity = opacity;
		}

		public void RestoreTextProperties()
		{
			if (needRestoreTextProperties || externalTextProperties != Graphics.TextProperties.ExternalSource)
			{
				Graphics.TextProperties.SetExternalSource(externalTextProperties, false);
				localTextProperties.CopyLocalValue(Graphics.TextProperties);
				needRestoreTextProperties = false;
			}
		}

		/// <summary>
		/// A repeated save first returns the previous copy to the pool, so each state holds at most
		/// one copy per property kind.
		/// </summary>
		public void SaveFillProperties()
		{
			if (localFillProperties != null)
			{
				UnhookSavedFillProperties();
				lock (FillPropertiesPool)
				{
					FillPropertiesPool.ReleaseObject(localFillProperties, true);
				}
			}

			lock (FillPropertiesPool)
			{
				localFillProperties = FillPropertiesPool.GetObject();
			}
			Graphics.FillProperties.CopyLocalValue(localFillProperties);
			externalFillProperties = Graphics.FillProperties.ExternalSource;
			// Hooking after the copy means filling the copy does not mark it as needing a restore.
			HookSavedFillProperties();
			needRestoreFillProperties = false;
		}

		public void SaveOutlineProperties()
		{
			if (localOutlineProperties != null)
			{
				UnhookSavedOutlineProperties();
				lock (OutlinePropertiesPool)
				{
					OutlinePropertiesPool.ReleaseObject(localOutlineProperties, true);
				}
			}

			lock (OutlinePropertiesPool)
			{
				localOutlineProperties = OutlinePropertiesPool.GetObject();
			}
			Graphics.OutlineProperties.CopyLocalValue(localOutlineProperties);
			externalOutlineProperties = Graphics.OutlineProperties.ExternalSource;
			HookSavedOutlineProperties();
			needRestoreOutlineProperties = false;
		}

		public virtual void SaveState()
		{
			SaveTextProperties();
			SaveOutlineProperties();
			SaveFillProperties();
			filter = Graphics.Filter;
			transform = Graphics.Transform;
			fillMode = Graphics.FillMode;
			renderShadow = Graphics.RenderShadow;
			shadowOffset = Graphics.ShadowOffset;
			origin = Graphics.Origin;
			zoomLevel = Graphics.ZoomLevel;
			renderArea = Graphics.RenderArea;
			opacity = Graphics.Opacity;
		}

		public void SaveTextProperties()
		{
			if (localTextProperties != null)
			{
				UnhookSavedTextProperties();
				lock (TextPropertiesPool)
				{
					TextPropertiesPool.ReleaseObject(localTextProperties, true);
				}
			}
			
			lock (TextPropertiesPool)
			{
				localTextProperties = TextPropertiesPool.GetObject();
			}
			Graphics.TextProperties.CopyLocalValue(localTextProperties);
			externalTextProperties = Graphics.TextProperties.ExternalSource;
			HookSavedTextProperties();
			needRestoreTextProperties = false;
		}

		public IRenderGraphics Graphics
		{
			get { return graphics; }
		}
		#endregion

		private void UnhookSavedFillProperties()
		{
			if (localFillProperties != null)
				localFillProperties.ValueChanged -= new StylePropertyValueChangedEventHandler(OnSavedFillPropertiesValueChanged);
		}

		private void UnhookSavedOutlineProperties()
		{
			if (localOutlineProperties != null)
				localOutlineProperties.ValueChanged -= new StylePropertyValueChangedEventHandler(OnSavedOutlinePropertiesValueChanged);
		}

		private void UnhookSavedTextProperties()
		{
			if (localTextProperties != null)
				localTextProperties.ValueChanged -= new StylePropertyValueChangedEventHandler(OnSavedTextPropertiesValueChanged);
		}
	}
}
