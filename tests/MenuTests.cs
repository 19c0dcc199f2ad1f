/*
 * Drives the menu with scripted pad input through Game and checks where the cursor goes, which
 * GameMode, GameLevel and PuzzleNum are written, the ways back to the title, that Replay needs a
 * stored round, and the limits on the puzzle number.
 */
using System.Linq;
using Xunit;

namespace Pritalor.Tests
{
	public class MenuTests
	{
		static string CursorLine(Game game)
		{
			return game.LastScreen().Single(l => l.Contains("menu/menu_cursor.png"));
		}

		[Fact]
		public void DownVisitsEveryOfferedEntryAndWraps()
		{
			var game = new Game(Game.TO_MENU + "show\n" + string.Concat(Enumerable.Repeat("Down\nx3\nshow\n", 6)));
			game.Run(47);
			var seen = new System.Collections.Generic.List<string> { CursorLine(game) };
			for (int i = 0; i < 6; i++) {
				game.Run(5);
				seen.Add(CursorLine(game));
			}
			// Without a stored replay the cursor skips Replay: six entries, then back to the first.
			Assert.Equal(6, seen.Take(6).Distinct().Count());
			Assert.Equal(seen[0], seen[6]);
			Assert.DoesNotContain(seen, l => l.Contains("pos=331,144 "));
		}

		/// <summary>
		/// Each Down moves one row. No Down picks time attack (1), one to three pick endless levels
		/// 1 to 3, and four pick the puzzle row (4).
		/// </summary>
		[Theory]
		[InlineData("", 1, 1)]
		[InlineData("Down\nx3\n", 2, 1)]
		[InlineData("Down\nx3\nDown\nx3\n", 2, 2)]
		[InlineData("Down\nx3\nDown\nx3\nDown\nx3\n", 2, 3)]
		[InlineData("Down\nx3\nDown\nx3\nDown\nx3\nDown\nx3\n", 4, 1)]
		public void EnterPicksModeAndStartsItsRound(string moves, int mode, int level)
		{
			var game = Game.StartRound(moves + "Circle\n");
			Assert.Equal(mode, Game.Get<int>("GameMode"));
			if (mode == 2) Assert.Equal(level, Game.Get<int>("GameLevel"));
			// This checks that the round itself received the chosen mode, not just Environ.
			Assert.Equal(mode, game.Play.pritalorPlayer.gameMode);
		}

		[Fact]
		public void BackAndLastEntryReturnToTitle()
		{
			// Cross acts as Back here, leaving GameMode 0 and the title shown.
			var game = new Game(Game.TO_MENU + "Cross\nx5\n");
			game.Run(50);
			Assert.Equal(0, Game.Get<int>("GameMode"));
			Assert.NotNull(game.Screen("GameTitle"));

			// Up from the first row wraps to the last row, Title, which also returns to the title
			// screen.
			game = new Game(Game.TO_MENU + "Up\nx3\nCircle\nx5\n");
			game.Run(54);
			Assert.NotNull(game.Screen("GameTitle"));
		}

		[Fact]
		public void ReplayIsOfferedOnlyWhileOneIsStored()
		{
			var game = new Game(Game.TO_MENU);
			game.Run(10);
			// Two Ups then wrap to Title and land on Replay. The cursor stops there only because
			// the flag is set before the menu reads it.
			Environ.GetInfo<REPLAY_INFO>("ReplayInfo").cube.param[0] = 1;
			game.Send("x40\nUp\nx3\nUp\nx3\nCircle\nx5\n");
			game.RunUntil(() => game.Play != null, 100);
			Assert.Equal(3, Game.Get<int>("GameMode"));
		}

		[Fact]
		public void PuzzleNumberStaysWithinOpenedPuzzles()
		{
			string toPuzzle = "Down\nx3\nDown\nx3\nDown\nx3\nDown\nx3\n";
			var game = new Game(Game.TO_MENU);
			game.Run(10);
			// With LatestPuzzleNum 1, Left at puzzle 0 does nothing and three Rights stop at 1.
			Environ.SetInfo("save", "LatestPuzzleNum", 1);
			game.Send("x40\n" + toPuzzle + "Left\nx3\nRight\nx3\nRight\nx3\nRight\nx3\nCircle\nx5\n");
			game.RunUntil(() => game.Play != null, 200);
			Assert.Equal(4, Game.Get<int>("GameMode"));
			Assert.Equal(1, Game.Get<int>("PuzzleNum"));

			// In a new game, Left on puzzle 0 still leaves PuzzleNum at 0.
			game = new Game(Game.TO_MENU + toPuzzle + "Left\nx3\nCircle\nx5\n");
			game.RunUntil(() => game.Play != null, 200);
			Assert.Equal(0, Game.Get<int>("PuzzleNum"));
		}
	}
}
