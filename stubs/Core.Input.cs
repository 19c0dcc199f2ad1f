// Stand-in for the PlayStation Mobile SDK (Sce.PlayStation.Core.Input): the pad is read from a pad
// script on standard input, one frame per line (see README.md); the touch panel is never touched.
using System;
using System.Collections.Generic;
using System.IO;
using Sce.PlayStation.Core.Graphics;

namespace Sce.PlayStation.Core.Input
{
	[Flags]
	public enum GamePadButtons : uint
	{
		Left = 1 << 0,
		Up = 1 << 1,
		Right = 1 << 2,
		Down = 1 << 3,
		Square = 1 << 4,
		Cross = 1 << 5,
		Circle = 1 << 6,
		Triangle = 1 << 7,
		L = 1 << 8,
		R = 1 << 9,
		Start = 1 << 10,
		Select = 1 << 11,
		Enter = 1 << 12,
		Back = 1 << 13,
	}

	public struct GamePadData
	{
		public GamePadButtons Buttons;
		public GamePadButtons ButtonsDown;
		public GamePadButtons ButtonsUp;
	}

	public static class GamePad
	{
		static TextReader reader;
		static GamePadButtons pending;
		static int pendingFrames;
		static bool pendingShow;
		static GamePadButtons previous;

		/// <summary>
		/// Takes the next frame of the pad script; once the script has ended no button is held.
		/// </summary>
		public static GamePadData GetData(int deviceIndex)
		{
			GamePadButtons buttons = 0;
			if (HasFrame()) {
				buttons = pending;
				pendingFrames--;
				if (pendingShow) {
					pendingShow = false;
					Console.WriteLine("screen: " + GraphicsContext.Screen.Count);
					foreach (string line in GraphicsContext.Screen) {
						Console.WriteLine("draw: " + line);
					}
				}
			}
			var data = new GamePadData();
			data.Buttons = buttons;
			data.ButtonsDown = buttons & ~previous;
			data.ButtonsUp = previous & ~buttons;
			previous = buttons;
			return data;
		}

		/// <summary>
		/// True while the script has a frame left; reads lines as needed. A new Console.In starts a
		/// new script.
		/// </summary>
		internal static bool HasFrame()
		{
			if (reader != Console.In) {
				reader = Console.In;
				pendingFrames = 0;
				pendingShow = false;
				previous = 0;
			}
			while (pendingFrames == 0) {
				string line = reader.ReadLine();
				if (line == null) {
					return false;
				}
				int comment = line.IndexOf('#');
				if (comment >= 0) {
					line = line.Substring(0, comment);
					if (line.Trim().Length == 0) {
						continue;
					}
				}
				pending = 0;
				pendingFrames = 1;
				foreach (string word in line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)) {
					if (word == "show") {
						pendingShow = true;
					} else if (word.Length > 1 && word[0] == 'x' && char.IsDigit(word[1])) {
						pendingFrames = int.Parse(word.Substring(1));
					} else {
						pending |= (GamePadButtons)Enum.Parse(typeof(GamePadButtons), word);
					}
				}
				// SystemParameters.GamePadButtonMeaning is CircleIsEnter.
				if ((pending & GamePadButtons.Circle) != 0) pending |= GamePadButtons.Enter;
				if ((pending & GamePadButtons.Cross) != 0) pending |= GamePadButtons.Back;
			}
			return true;
		}
	}

	public struct TouchData
	{
	}

	public static class Touch
	{
		public static List<TouchData> GetData(int deviceIndex)
		{
			return new List<TouchData>();
		}
	}
}
