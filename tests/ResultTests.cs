/*
 * Plays a short time attack round against a preset high score, then checks the result screen, the
 * record written to SaveData.dat and the value read back at the next start. The second test plays
 * the same round against a record it cannot beat and requires the saved file to stay byte for byte
 * the same.
 */
using System.IO;
using Xunit;

namespace Pritalor.Tests
{
	public class ResultTests
	{
		/// <summary>
		/// A time attack round of one square (400 points, 4 cubes) whose time runs out soon after.
		/// </summary>
		static Game PlayShortRound(int hiScore, bool keepDocuments = false)
		{
			var game = new Game(Game.TO_MENU, keepDocuments);
			game.Run(10);
			// A hiScore of 0 keeps the stored record; the second test relies on this to keep 400
			// from its first round.
			if (hiScore > 0) Environ.SetInfo("save", "HiScoreTimeAttack", hiScore);
			game.Send("x40\nCircle\n");
			game.RunUntil(() => game.Play != null);
			var player = game.Play.pritalorPlayer;
			game.SetBoard(Game.Board());
			game.Send(Game.READY + "Circle\nx60\n");
			game.Run(140);
			// Setting the remaining time to 1.0 makes the round end soon, so the result screen
			// appears within the limit.
			player.gameTime = 1.0f;
			game.RunUntil(() => game.Screen("GameResult") != null, 400);
			return game;
		}

		[Fact]
		public void RecordIsKeptSavedAndReadAtTheNextStart()
		{
			var game = PlayShortRound(100);
			game.Send("x5\nshow\nCircle\nx10\n");
			game.Run(7);
			Assert.Contains(game.LastScreen(), l => l.Contains("result/result_label.png tile=0,7"));
			Assert.Contains(game.LastScreen(), l => l.Contains("number.png tile=4,0"));
			Assert.Contains(game.LastScreen(), l => l.Contains("result/new_record.png"));
			Assert.Equal(1, Game.Get<int>("GameResultNewRecord"));
			game.Run(10);
			Assert.NotNull(game.Screen("GameMenu"));
			// The 400 from the round replaces the preset 100 as an int entry in the saved XML.
			Assert.Contains("<name>HiScoreTimeAttack</name>\n    <info xsi:type=\"xsd:int\">400</info>", File.ReadAllText("/Documents/SaveData.dat"));

			game = new Game(Game.TO_MENU + "Circle\n", keepDocuments: true);
			game.RunUntil(() => game.Play != null);
			Assert.Equal(400, game.Play.pritalorPlayer.hiScore);
		}

		[Fact]
		public void RoundThatBeatsNoRecordChangesNothing()
		{
			var game = PlayShortRound(100);
			game.Send("x5\nCircle\nx10\n");
			game.Run(15);
			string saved = File.ReadAllText("/Documents/SaveData.dat");

			// This round scores 400 again against the kept record of 400, so it is not a new
			// record.
			game = PlayShortRound(0, keepDocuments: true);
			game.Send("x5\nCircle\nx10\n");
			game.Run(15);
			Assert.NotNull(game.Screen("GameMenu"));
			Assert.Equal(0, Game.Get<int>("GameResultNewRecord"));
			Assert.Equal(0, Game.Get<int>("GameResultChangeRecord"));
			// The save is not rewritten when no record changes.
			Assert.Equal(saved, File.ReadAllText("/Documents/SaveData.dat"));
		}
	}
}
