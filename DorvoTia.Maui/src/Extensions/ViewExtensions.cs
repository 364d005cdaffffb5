using System;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace DorvoTia.Maui.Extensions;

/// <summary>
/// Extensions methods for views.
/// </summary>
public static class ViewExtensions
{
	/// <summary>
	/// Fades the background color of the <see cref="VisualElement" />.
	/// </summary>
	/// <returns>Task that will return if the animation was interupted or finished</returns>
	/// <param name="self">The object to be animated.</param>
	/// <param name="fromColor">Color that the animation will start from</param>
	/// <param name="toColor">Color that the animation will end at</param>
	/// <param name="callback">Callback that will be invoked for each color change</param>
	/// <param name="length">Length of the animation in milliseconds</param>
	/// <param name="easing">Easing that will be used for the animation</param>
	public static Task<bool> ColorTo(this VisualElement self, Color fromColor, Color toColor, Action<Color> callback, uint length = 250, Easing? easing = null)
	{
		// Each channel is interpolated linearly between the two colours. For example, red from 0.2
		// to 1.0 at t = 0.5 gives 0.2 + 0.5 × 0.8 = 0.6. The "ColorTo" key must match the one
		// CancelAnimation aborts.
		return ColorAnimation(self, "ColorTo", t =>
			Color.FromRgba(
				fromColor.Red + (t * (toColor.Red - fromColor.Red)),
				fromColor.Green + (t * (toColor.Green - fromColor.Green)),
				fromColor.Blue + (t * (toColor.Blue - fromColor.Blue)),
				fromColor.Alpha + (t * (toColor.Alpha - fromColor.Alpha)))
			, callback, length, easing);
	}

	/// <summary>
	/// Cancels the running animation.
	/// </summary>
	/// <param name="self">The element where the animation is to be cancelled.</param>
	public static void CancelAnimation(this VisualElement self) =>
		self.AbortAnimation("ColorTo");

	/// <summary>
	/// Animates the background color of the visual element.
	/// </summary>
	/// <param name="element">Element the animation will be applied to</param>
	/// <param name="name">Key for the animation</param>
	/// <param name="transform">Transform from double to Color</param>
	/// <param name="callback">Callback that will be invoked for each color change</param>
	/// <param name="length">Length of the animation in milliseconds</param>
	/// <param name="easing">Easing that will be used for the animation</param>
	/// <returns>Task that will indicate if the animation was interupted or finished</returns>
	private static Task<bool> ColorAnimation(VisualElement element, string name, Func<double, Color> transform, Action<Color> callback, uint length, Easing? easing)
	{
		// A null easing falls back to linear.
		easing ??= Easing.Linear;

		var taskCompletionSource = new TaskCompletionSource<bool>();
		// The animation ticks every 16 ms, about 60 frames a second. The finished callback's flag
		// is true when the animation was aborted, so a true result means interrupted, and false
		// means it ran to the end.
		element.Animate(name, transform, callback, 16, length, easing, (v, c) => taskCompletionSource.SetResult(c));
		return taskCompletionSource.Task;
	}
}
