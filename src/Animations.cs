/*
 * Static helpers that animate Xamarin.Forms elements: a horizontal shake, and collapsing or
 * expanding an element's height between 0 and 300, with an optional arrow button rotated at the
 * same time. Every method is async void, so callers cannot await it, and exceptions are not
 * returned to the caller.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace TALBEZO
{
    public class Animations
    {
        public static async void ShakeAnimation(VisualElement control)
        {
            // Each of the six steps lasts 50 ms, so a shake takes about 300 ms.
            uint timeout = 50;

            // Swings alternate sides with shrinking amplitude (15, 10, 5), which damps the shake.
            await control.TranslateTo(-15, 0, timeout);
            await control.TranslateTo(15, 0, timeout);
            await control.TranslateTo(-10, 0, timeout);
            await control.TranslateTo(10, 0, timeout);
            await control.TranslateTo(-5, 0, timeout);
            await control.TranslateTo(5, 0, timeout);
            // The last step ends at +5, so this snaps the element back to rest.
            control.TranslationX = 0;
        }

        public static async void Colapse(VisualElement control)
        {
           
            // Only the height changes, while X, Y and width are kept from the current Bounds.
            await control.LayoutTo(
                new Rectangle(control.Bounds.X, control.Bounds.Y, control.Bounds.Width, 0),
                length: 500,
                easing: Easing.CubicIn);
        }

        public static async void Expand(VisualElement control)
        {
           
            // The height is always 300, whatever the content's size.
            await control.LayoutTo(
                new Rectangle(control.Bounds.X, control.Bounds.Y, control.Bounds.Width, 300),
                length: 500,
                easing: Easing.CubicOut);
        }

        public static async void ColapseArrow(VisualElement control, Button arrow)
        {
            // Both tasks start when they are created, so the resize and the rotation run side by
            // side.
            var animations = new List<Task>()
            {
                control.LayoutTo(
                new Rectangle(control.Bounds.X, control.Bounds.Y, control.Bounds.Width, 0),
                length: 500,
                easing: Easing.CubicIn),

                arrow.RotateTo(360,
                length: 500,
                easing: Easing.SpringOut)
            };

            // This finishes when both 500 ms animations have ended.
            await Task.WhenAll(animations);

        }

        public static async void ExpandArrow(VisualElement control, Button arrow)
        {
            // RotateTo sets an absolute angle. Expanding turns the arrow to 180, and collapsing
            // turns it to 360, which looks the same as 0. A second collapse from 360 therefore
            // does not rotate the arrow.
            var animations = new List<Task>()
            {
                control.LayoutTo(
                new Rectangle(control.Bounds.X, control.Bounds.Y, control.Bounds.Width, 300),
                length: 500,
                easing: Easing.CubicOut),

                arrow.RotateTo(180,
                length: 500,
                easing: Easing.SpringOut)
            };

            await Task.WhenAll(animations);
        }
    }
}
