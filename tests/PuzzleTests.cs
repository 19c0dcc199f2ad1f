/*
 * Plays puzzle 0 twice, once to a clear within its turns and once to a failure. It checks the end
 * banner, the saved rank, best and LatestPuzzleNum, the save file text, and what the menu offers
 * afterwards.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Pritalor.Tests
{
	public class PuzzleTests
	{
		const string TO_PUZZLE = "Down\nx3\nDown\nx3\nDown\nx3\nDown\nx3\nCircle\n";

		[Fact]
		public void ClearingPuzzleWithinLimitSavesRankAndOpensTheNext()
		{
			var game = Game.StartRound(TO_PUZZLE);
			var player = game.Play.pritalorPlayer;
			// Puzzle 0 allows three turns here. The failing test ends after exactly three.
			Assert.Equal(3, player.puzzleInfo[0].param[3]);
			game.Send(Game.READY + "Left\nx3\nCross\nx150\n");
			Assert.True(game.RunUntil(() => player.gameMode == PritalorPlayer.GAME_MODE_END, 300));
			Assert.Equal(1, player.rotationCounter);
			game.Send("x30\nshow\n");
			game.Run(32);
			Assert.Contains(game.LastScreen(), l => l.Contains("game/image/b_clear.png"));
			Assert.True(game.RunUntil(() => game.Screen("GameResult") != null, 200));

			// Swapping Circle for a Right on the puzzle row moves the menu's number up instead of
			// starting a round.
			game.Send("Circle\nx60\n" + TO_PUZZLE.Replace("Circle\n", "Right\nx3\nshow\n"));
			game.Run(80);
			// A one-turn clear earns rank 3 and a best of 1, and opens puzzle index 1.
			Assert.Equal(3, Game.Save<int>("PuzzleResultRank00"));
			Assert.Equal(1, Game.Save<int>("PuzzleResultBest00"));
			Assert.Equal(1, Game.Save<int>("LatestPuzzleNum"));
			string save = File.ReadAllText("/Documents/SaveData.dat");
			Assert.Contains("<name>LatestPuzzleNum</name>\n    <info xsi:type=\"xsd:int\">1</info>", save);
			// The menu now offers puzzle 2: its number reads 02.
			Assert.Contains(game.LastScreen(), l => l.Contains("number.png tile=2,0"));
		}

		[Fact]
		public void RunningOutOfTurnsFailsAndOpensNothing()
		{
			var game = Game.StartRound(TO_PUZZLE);
			var player = game.Play.pritalorPlayer;
			game.Send(Game.READY + "Right\nx3\nCircle\nx15\nCircle\nx15\nCircle\nx15\n");
			Assert.True(game.RunUntil(() => player.gameMode == PritalorPlayer.GAME_MODE_END, 300));
			Assert.Equal(3, player.rotationCounter);
			game.Send("x30\nshow\n");
			game.Run(32);
			Assert.Contains(game.LastScreen(), l => l.Contains("game/image/b_feilure.png"));
			Assert.True(game.RunUntil(() => game.Screen("GameResult") != null, 200));
			Assert.Equal(0, Game.Get<int>("GameResultAllDel"));
			game.Run(2);
			// A failure stores no rank and leaves LatestPuzzleNum at 0.
			Assert.Equal(0, Game.Save<int>("PuzzleResultRank00"));
			Assert.Equal(0, Game.Save<int>("LatestPuzzleNum"));
		}
	}
}
