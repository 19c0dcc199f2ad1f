using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Pritalor;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Pritalor.Tests
{
	/// <summary>
	/// Starts the game as AppMain joins it, with a pad script on standard input, and runs it frame
	/// by frame. The game keeps static state, so each start clears Environ and /Documents.
	/// </summary>
	class Game
	{
		// Title to menu, and a round's READY banner.
		public const string TO_MENU = "x5\nCircle\nx40\n";
		public const string READY = "x80\n";

		public PritalorMain Main;
		StringWriter output = new StringWriter();

		public Game(string script, bool keepDocuments = false)
		{
			GC.Collect();
			GC.WaitForPendingFinalizers();
			typeof(Environ).GetField("infoGroup", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new Environ.InfoGroup[16]);
			if (!keepDocuments) {
				foreach (string file in Directory.GetFiles("/Documents")) File.Delete(file);
			}
			Console.SetIn(new StringReader(script));
			Console.SetOut(output);
			Sound.Init();
			Main = new PritalorMain();
		}

		public string Output { get { return output.ToString(); } }

		public void Run(int frames)
		{
			for (int i = 0; i < frames; i++) {
				Main.RunTask();
			}
		}

		/// <summary>
		/// Runs until the condition holds, at most max frames; false when it never did.
		/// </summary>
		public bool RunUntil(Func<bool> condition, int max = 30000)
		{
			for (int i = 0; i < max; i++) {
				if (condition()) return true;
				Main.RunTask();
			}
			return condition();
		}

		/// <summary>
		/// Goes on with another pad script.
		/// </summary>
		public void Send(string script)
		{
			Console.SetIn(new StringReader(script));
		}

		public Task Screen(string name) { return Main.SearchTask(name); }
		public PritalorPlay Play { get { return (PritalorPlay)Main.SearchTask("GamePlay"); } }

		/// <summary>
		/// The nodes the last `show` listed.
		/// </summary>
		public string[] LastScreen()
		{
			string[] lines = Output.Split('\n');
			int start = Array.FindLastIndex(lines, l => l.StartsWith("screen:"));
			return lines.Skip(start + 1).TakeWhile(l => l.StartsWith("draw:")).ToArray();
		}

		/// <summary>
		/// Starts the game and picks a round from the menu; the round is at its READY banner.
		/// </summary>
		public static Game StartRound(string menu)
		{
			var game = new Game(TO_MENU + menu);
			game.RunUntil(() => game.Play != null);
			return game;
		}

		/// <summary>
		/// A board with no square, where turning the block under the cursor's start (3,3) clockwise
		/// makes one square of four 4s at (3,2)-(4,3), and turning the block at (0,5) clockwise one
		/// of four 1s at (0,4)-(1,5).
		/// </summary>
		public static int[,] Board()
		{
			var field = new int[8, 8];
			for (int y = 0; y < 8; y++) {
				for (int x = 0; x < 8; x++) {
					field[y, x] = (x + 2 * y) % 4 + 1;
				}
			}
			field[2, 4] = 4;
			field[3, 3] = 4;
			field[4, 1] = 1;
			field[5, 0] = 1;
			return field;
		}

		/// <summary>
		/// Lays out the round's board (rows of type &lt;&lt; 16 | colour &lt;&lt; 8 | number) during READY.
		/// </summary>
		public void SetBoard(int[,] field)
		{
			var cube = Play.pritalorCube;
			cube.InitCube();
			var initial = new INITIAL_CUBE();
			initial.field = field;
			cube.InitFieldCube(initial);
		}

		public static T Get<T>(string name) where T : new() { return Environ.GetInfo<T>(name); }
		public static T Save<T>(string name) where T : new() { return Environ.GetInfo<T>("save", name); }
	}
}
