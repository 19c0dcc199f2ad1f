/*
 * Records a played round, then checks that replaying it gives the same score, cube count and
 * rotation count, both in the same session and in a new Game that keeps the saved documents. The
 * played values come from the stored result keys, and the replay values come from the player once
 * it reaches its end mode. The last part checks that Cross partway through a replay brings back
 * the menu.
 */
using Xunit;

namespace Pritalor.Tests
{
	public class ReplayTests
	{
		/// <summary>
		/// Input that starts the recorded replay; both playbacks use it, so they begin the same
		/// way.
		/// </summary>
		const string TO_REPLAY = "Down\nx3\nDown\nx3\nDown\nx3\nDown\nx3\nDown\nx3\nCircle\n";

		/// <summary>
		/// Waits for a play and then for its end mode, then requires the menu to return with no
		/// GameResult screen, because a replay skips the result. It returns the counters in the
		/// same order as the played array, so Assert.Equal compares them element by element.
		/// </summary>
		static int[] PlayBack(Game game)
		{
			game.RunUntil(() => game.Play != null);
			var player = game.Play.pritalorPlayer;
			Assert.True(game.RunUntil(() => player.gameMode == PritalorPlayer.GAME_MODE_END, 12000));
			Assert.True(game.RunUntil(() => game.Screen("GameMenu") != null, 200));
			Assert.Null(game.Screen("GameResult"));
			return new int[] { player.gameScore, player.deleteCube, player.rotationCounter };
		}

		[Fact]
		public void RecordedRoundPlaysBackTheSameNowAndAfterRestart()
		{
			var game = Game.StartRound("Circle\n");
			game.SetBoard(Game.Board());
			// The board is set before the round starts, so the same inputs always give 1200 points
			// and 4 rotations.
			game.Send(Game.READY + "Circle\nx80\nLeft\nx3\nLeft\nx3\nLeft\nx3\nDown\nx3\nDown\nx3\nCircle\nx90\nUp\nx2\nUp\nCross\nx30\nRight\nx2\nRight\nCircle\n");
			Assert.True(game.RunUntil(() => game.Screen("GameResult") != null, 12000));
			int[] played = {
				Game.Get<int>("GameResultScore"), Game.Get<int>("GameResultCubes"), Game.Get<int>("GameResultRot") };
			Assert.Equal(1200, played[0]);
			Assert.Equal(4, played[2]);

			game.Send("Circle\nx60\n" + TO_REPLAY);
			Assert.Equal(played, PlayBack(game));
			Assert.Equal(3, Game.Get<int>("GameMode"));

			// keepDocuments keeps the replay saved by the first Game, so a fresh start can still
			// play it.
			game = new Game(Game.TO_MENU + TO_REPLAY, keepDocuments: true);
			Assert.Equal(played, PlayBack(game));

			// Back ends a replay midway.
			game.Send("x40\n" + TO_REPLAY + "x100\nCross\nx5\n");
			game.RunUntil(() => game.Play != null);
			// Play must return to null within the limit; two more frames let the menu appear.
			Assert.True(game.RunUntil(() => game.Play == null, 300));
			game.Run(2);
			Assert.NotNull(game.Screen("GameMenu"));
		}
	}
}
