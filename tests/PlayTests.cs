/*
 * Plays rounds on boards set through Game.SetBoard and checks scoring, combos, the special cube,
 * endless level-up and game over, the step from the end of a round into the result screen, and
 * that Start quits without saving a result.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace Pritalor.Tests
{
	public class PlayTests
	{
		const string TO_ENDLESS_EASY = "Down\nx3\nCircle\n";

		[Fact]
		public void TimeAttackSquareScoresRefillsAndTimeUpShowsResult()
		{
			var game = Game.StartRound("Circle\n");
			var cube = game.Play.pritalorCube;
			var player = game.Play.pritalorPlayer;
			// The prepared board starts with no group. One turn then makes a four-cube square.
			game.SetBoard(Game.Board());
			Assert.False(cube.IsGroupCube());
			game.Send(Game.READY + "Circle\nx30\nshow\n");
			game.Run(112);
			Assert.Equal(1, player.rotationCounter);
			// Four cubes at 100 each give 400.
			Assert.Equal(4, player.deleteCube);
			Assert.Equal(400, player.gameScore);
			Assert.Contains(game.LastScreen(), l => l.Contains("game/image/flame05.png"));
			Assert.Contains(game.LastScreen(), l => l.Contains("game/image/b_pts.png"));

			// Exploded, freed and refilled: every cell holds a cube again and no effect sprite is taken.
			game.Run(600);
			for (int y = 0; y < 8; y++) {
				for (int x = 0; x < 8; x++) {
					Assert.True(cube.cubeInfo[y, x].cubeNumber > 0);
					Assert.Equal(CubeData.CUBE_ACTION_NORMAL, cube.cubeInfo[y, x].cubeAction);
				}
			}
			// Reflection reads the private cubeData, so the test can check that no shared effect
			// sprite is still marked in use.
			var cubeData = (CubeData)typeof(PritalorCube).GetField("cubeData", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(cube);
			Assert.All(cubeData.shareSprite, s => Assert.Equal(0u, s.GetStatus(Sprite.STATUS_USE)));

			// The time-attack clock is given up to 11000 frames to run down, and must stop at
			// exactly 0.
			Assert.True(game.RunUntil(() => player.gameMode == PritalorPlayer.GAME_MODE_END, 11000));
			Assert.Equal(0.0f, player.gameTime);
			Assert.True(game.RunUntil(() => game.Screen("GameResult") != null, 200));
			Assert.Equal(100, Game.Get<int>("GameResult"));
			Assert.Equal(400, Game.Get<int>("GameResultScore"));
			Assert.Equal(4, Game.Get<int>("GameResultCubes"));
			Assert.Equal(1, Game.Get<int>("GameResultRot"));
		}

		[Fact]
		public void SecondSquareInARowIsACombo()
		{
			var game = Game.StartRound("Circle\n");
			var player = game.Play.pritalorPlayer;
			game.SetBoard(Game.Board());
			game.Send(Game.READY + "Circle\nx80\nLeft\nx3\nLeft\nx3\nLeft\nx3\nDown\nx3\nDown\nx3\nCircle\nx20\n");
			Assert.True(game.RunUntil(() => player.GetComboCount() == 2, 300));
			// The second square of a combo scores double: four cubes at 200 give 800 on top of the
			// first 400.
			Assert.Equal(400 + 800, player.gameScore);
			Assert.True(player.IsCombo());

			// A turn that makes no square ends the combo.
			game.Send("x120\nCircle\nx20\n");
			game.Run(140);
			Assert.Equal(0, player.GetComboCount());
		}

		[Fact]
		public void SpecialCubeSweepsItsNumber()
		{
			var game = Game.StartRound("Circle\n");
			var player = game.Play.pritalorPlayer;
			var board = Game.Board();
			// The skill type is set in the bits from 16 up of cell (3,3).
			board[3, 3] |= PuzzleScene.CUBE_TYPE_SKILL << 16;
			game.SetBoard(board);
			game.Send(Game.READY + "Circle\nx30\n");
			game.Run(112);
			// Every 4 on the board goes: sixteen of the pattern and the two the board adds.
			Assert.Equal(18, player.deleteCube);
			// That is 100 for each of the 18 cubes plus 10000 for the sweep.
			Assert.Equal(18 * 100 + 10000, player.gameScore);
		}

		[Fact]
		public void EndlessLevelComesUpAfterEnoughCubes()
		{
			var game = Game.StartRound(TO_ENDLESS_EASY);
			var player = game.Play.pritalorPlayer;
			game.SetBoard(Game.Board());
			// Starting at 28, the square's four cubes bring the count to 32, which the test
			// expects to reach level 2.
			player.deleteCube = 28;
			game.Send(Game.READY + "Circle\nx30\n");
			game.Run(112);
			Assert.Equal(2, player.gameLevel);
			Assert.Contains("sound: /Application/data/sound/JG01_levelup.wav", game.Output);
		}

		[Theory]
		[InlineData(1)]
		[InlineData(2)]
		[InlineData(3)]
		public void EndlessBoardTurnsBlackUntilGameOverThenResult(int level)
		{
			string moves = "";
			// Level Downs choose Easy, Normal or Hard.
			for (int i = 0; i < level; i++) moves += "Down\nx3\n";
			var game = Game.StartRound(moves + "Circle\n");
			var player = game.Play.pritalorPlayer;
			var cube = game.Play.pritalorCube;
			// 30 seconds at 60 frames give the board time to turn black.
			game.Run(60 * 30);
			Assert.NotNull(cube.GetStayCube());
			Assert.Contains(cube.cubeInfo.Cast<CubeInfo>(), c => c.cubeColor == PuzzleScene.CUBE_COLOR_BLACK);
			Assert.True(game.RunUntil(() => player.gameMode == PritalorPlayer.GAME_MODE_END, 30000));
			Assert.True(cube.IsGameOver());
			Assert.True(game.RunUntil(() => game.Screen("GameResult") != null, 200));
			Assert.Equal(100, Game.Get<int>("GameResult"));
			// For example, level 1 must last over 30 s and level 3 over 150 s.
			Assert.True(Game.Get<float>("GameResultTime") > 60.0f * level - 30.0f);
		}

		[Fact]
		public void StartQuitsToMenuWithNoResult()
		{
			var game = Game.StartRound("Circle\n");
			// Only the opening demo flag was saved, at the title.
			string saved = File.ReadAllText("/Documents/SaveData.dat");
			// The file text read above is compared at the end to show that quitting wrote nothing.
			game.SetBoard(Game.Board());
			game.Send(Game.READY + "Circle\nx100\nStart\nx5\n");
			Assert.True(game.RunUntil(() => game.Play == null, 400));
			game.Run(2);
			Assert.NotNull(game.Screen("GameMenu"));
			Assert.NotEqual(100, Game.Get<int>("GameResult"));
			Assert.Equal(0, Game.Get<int>("GameResultScore"));
			Assert.Equal(0, Environ.GetInfo<REPLAY_INFO>("ReplayInfo").cube.param[0]);
			// No other file, such as a replay, is written.
			Assert.Equal(new[] { "/Documents/SaveData.dat" }, Directory.GetFiles("/Documents"));
			Assert.Equal(saved, File.ReadAllText("/Documents/SaveData.dat"));
		}
	}
}
