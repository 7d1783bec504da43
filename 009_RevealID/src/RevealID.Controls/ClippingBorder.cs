using System;
using System.Windows;
using System.Windows.Media;

namespace RevealID.Controls
{
    /// <summary>
    /// Border whose child is clipped to the border's rounded inner shape. Without this, a child's
    /// square corners draw over the rounded corners.
    /// </summary>
    public class ClippingBorder : System.Windows.Controls.Border
    {
        // The geometry object used to clip the child element
        private RectangleGeometry _ClipRect = new RectangleGeometry();

        // The old clip rect which was set no the child element
        private object _OldClip;

        /// <summary>
        /// The child's own local Clip is saved when it is attached and restored when it is
        /// replaced, so a detached child keeps no clip from this border.
        /// </summary>
        public override System.Windows.UIElement Child
        {
            // We override this so when the child is changed, we reset the child element's clip
            get { return base.Child; }
            set
            {
                if (Child != value)
                {
                    if (Child != null)
                    {
                        // Reset the old child element's clip
                        Child.SetValue(UIElement.ClipProperty, _OldClip);
                    }
                    if (value != null)
                    {
                        // Save the new clip value...
                        _OldClip = value.ReadLocalValue(UIElement.ClipProperty);
                    }
                    else
                    {
                        // Reset the clip value
                        _OldClip = null;
                    }
                    base.Child = value;
                }
            }
        }

        protected virtual void OnApplyChildClip()
        {
            // We apply our clip here (in a virtual method so others can override this behavior)

            System.Windows.UIElement child = this.Child;
            if (child != null)
            {
                child.Clip = _ClipRect;

                // The outer rectangle is drawn right on the edge of our border...
                // Reduce our clipping by half a thickness. This will force our inner rectangle
                // to meet the edge of the path and clipping will happen correctly...
                _ClipRect.RadiusY = _ClipRect.RadiusX = Math.Max(0, CornerRadius.TopLeft - BorderThickness.Left * 0.5);
                // The clip is in the child's own coordinates, so it starts at the origin and uses
                // the child's rendered size.
                _ClipRect.Rect = new Rect(child.RenderSize);
            }
        }

        protected override void OnRender(DrawingContext dc)
        {
            // The clip is recomputed on every render so that it follows size, radius and thickness
            // changes.
            OnApplyChildClip();
            base.OnRender(dc);
        }
    }
}
