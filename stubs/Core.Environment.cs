// Stand-in for the PlayStation Mobile SDK (Sce.PlayStation.Core.Environment): the system closes the
// app when the pad script has ended.
using System;
using Sce.PlayStation.Core.Input;

namespace Sce.PlayStation.Core.Environment
{
	public enum GamePadButtonMeaning { CircleIsEnter }

	public static class SystemParameters
	{
		public static GamePadButtonMeaning GamePadButtonMeaning {
			get { return GamePadButtonMeaning.CircleIsEnter; }
		}
	}

	public static class SystemEvents
	{
		public static void CheckEvents()
		{
			if (!GamePad.HasFrame()) {
				Console.Out.Flush();
				System.Environment.Exit(0);
			}
		}
	}
}
