using System;
using Sce.PlayStation.Core;

namespace Pritalor
{
	public class AppMain
	{
		private static PritalorMain pritalorMain;
		
		private static void Init ()
		{
			// Initialize the Sound class
			Sound.Init();
		}
		
		private static void Term()
		{
		}
		
		/// <summary>
		/// シーンのロジック/レンダリング開始
		/// </summary>
		public static void Main (string[] args)
		{
			Init();

			// instantiate the main task and put it in charge of the logic
			pritalorMain = new PritalorMain();
		    // The loop runs until the main task calls EndProcess in its END status.
		    while( pritalorMain.IsRunProcess()==true) {// ロジックとレンダリングループ
				// System events are polled each frame before the task logic runs.
				Sce.PlayStation.Core.Environment.SystemEvents.CheckEvents();
				pritalorMain.RunTask();
			}
			
			Term();
		}
	}
}
