// Stand-in for the PlayStation Mobile SDK (Sce.PlayStation.HighLevel.UI): a message dialog is printed
// when shown, and Enter presses its button.
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

namespace Sce.PlayStation.HighLevel.UI
{
	public enum MessageDialogStyle { Ok }

	public class MessageDialogButtonEventArgs : EventArgs
	{
	}

	public class MessageDialog : IDisposable
	{
		public event EventHandler<MessageDialogButtonEventArgs> ButtonPressed;

		public static MessageDialog CreateAndShow(MessageDialogStyle style, string title, string message)
		{
			var dialog = new MessageDialog();
			Console.WriteLine("dialog: " + title + ": " + message.Replace("\n", " "));
			UISystem.shown.Add(dialog);
			return dialog;
		}

		internal void Press()
		{
			if (ButtonPressed != null) ButtonPressed(this, new MessageDialogButtonEventArgs());
		}

		public void Dispose()
		{
			UISystem.shown.Remove(this);
		}
	}

	public static class UISystem
	{
		internal static List<MessageDialog> shown = new List<MessageDialog>();

		public static void Initialize(GraphicsContext context)
		{
			shown.Clear();
		}

		public static void Update(List<TouchData> touchData, ref GamePadData gamePadData)
		{
			// Touches are ignored, and only Enter presses the newest dialog's button.
			if (shown.Count > 0 && (gamePadData.ButtonsDown & GamePadButtons.Enter) != 0) {
				shown[shown.Count - 1].Press();
			}
		}

		/// <summary>
		/// Draws nothing, unlike UISystem, which renders the shown widgets.
		/// </summary>
		public static void Render()
		{
		}
	}
}
