/*
 * Covers start-up: the loading screen, loading puzzle data and the save, and reaching the title
 * screen. It also checks that a corrupt save or replay shows a load-failed dialog and that missing
 * assets throw IOException. Further tests cover moving from title to menu and the saved
 * opening-demo flag. The last ones check that sounds, voices and music are written to the game's
 * output and that a music fade reaches its target volume.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Pritalor.Tests
{
	public class StartTests
	{
		[Fact]
		public void StartShowsLoadingLoadsDataAndShowsTitle()
		{
			var first = new Game("x5\n");
			first.Run(5);
			Environ.SetInfo("save", "HiScoreTimeAttack", 12345);
			// SaveInfo must return 0 here, and the written file is kept for the next Game.
			Assert.Equal(0, Environ.SaveInfo());

			// Because keepDocuments is set, this start reads the 12345 saved above.
			var game = new Game("show\nx30\nshow\n", keepDocuments: true);
			game.Run(2);
			Assert.Contains(game.LastScreen(), l => l.Contains("loading/now_loading.png"));
			game.Run(30);
			// puzzle.bin must give exactly three INITIAL_CUBE entries.
			Assert.Equal(3, Environ.GetInfoList<INITIAL_CUBE>("puzzle.bin").Length);
			Assert.Equal(12345, Game.Save<int>("HiScoreTimeAttack"));
			string[] screen = game.LastScreen();
			Assert.Contains(screen, l => l.Contains("title/title_bg.png"));
			Assert.DoesNotContain(screen, l => l.Contains("loading/"));
			Assert.NotNull(game.Screen("GameTitle"));
			// The title task must have Main as both its parent and its origin.
			Assert.Same(game.Main, game.Screen("GameTitle").GetParentTask());
			Assert.Same(game.Main, game.Screen("GameTitle").GetOriginTask());
		}

		[Fact]
		public void CorruptSaveShowsDialogAndEnterSavesDefaults()
		{
			// Unreadable save contents; Circle dismisses the dialog, then defaults are saved and
			// the title appears.
			File.WriteAllText("/Documents/SaveData.dat", "not a save");
			var game = new Game("x3\nCircle\nx5\n", keepDocuments: true);
			game.Run(3);
			Assert.Contains("dialog: ERROR.: Load failed.", game.Output);
			Assert.Null(game.Screen("GameTitle"));
			game.Run(5);
			Assert.NotNull(game.Screen("GameTitle"));
			Assert.Contains("<name>HiScoreTimeAttack</name>", File.ReadAllText("/Documents/SaveData.dat"));
			// LoadInfo must return 0 once the defaults have been written.
			Assert.Equal(0, Environ.LoadInfo());
		}

		[Fact]
		public void CorruptReplayShowsDialog()
		{
			// A replay file of 100 zero bytes does not load.
			File.WriteAllBytes("/Documents/ReplayData.dat", new byte[100]);
			var game = new Game("x3\n", keepDocuments: true);
			game.Run(3);
			Assert.Contains("dialog: ERROR.: Load failed.", game.Output);
		}

		[Fact]
		public void MissingFilesThrowAsOnTheDevice()
		{
			new Game("x5\n").Run(5);
			var layer = new SpriteLayer();
			// ThrowsAny also accepts subclasses such as a missing-file exception.
			Assert.ThrowsAny<IOException>(() => layer.LoadTexture("game/image/missing"));
			Assert.ThrowsAny<IOException>(() => Sound.LoadMusic(1, "music/missing"));
			Assert.ThrowsAny<IOException>(() => Sound.LoadSound(0, new string[] { "SE_missing" }));
		}

		[Fact]
		public void EnterOnTitleOpensMenu()
		{
			var game = new Game("x5\nCircle\nx40\n");
			game.Run(5);
			Assert.Null(game.Screen("GameMenu"));
			game.Run(40);
			Assert.Null(game.Screen("GameTitle"));
			Assert.NotNull(game.Screen("GameMenu"));

			// The first start marks the opening demo as shown, and that is saved.
			new Game("x5\n", keepDocuments: true).Run(5);
			Assert.Equal(1, Game.Save<int>("OpeningDemo"));
		}

		[Fact]
		public void SoundsVoicesAndMusicArePlayed()
		{
			var game = Game.StartRound("Circle\n");
			game.SetBoard(Game.Board());
			game.Send(Game.READY + "Circle\nx100\nStart\nx60\n");
			game.Run(240);
			string output = game.Output;
			Assert.Contains("music: /Application/data/music/title.mp3", output);
			Assert.Contains("sound: /Application/data/sound/SE_decide.wav", output);
			Assert.Contains("music: /Application/data/music/game.mp3", output);
			Assert.Contains("sound: /Application/data/sound/SE_cube_rot.wav", output);
			Assert.Contains("sound: /Application/data/sound/SE_cube_exp.wav", output);
			Assert.Contains("sound: /Application/data/sound/SE_sweep_st.wav", output);
			Assert.Contains("sound: /Application/data/sound/GM_voice", output);
		}

		[Fact]
		public void MusicFadesToItsTargetAndPlaysOn()
		{
			var game = new Game("x150\n");
			game.Run(10);
			// Fades music 0 toward 0.5: after 15 frames the volume must be partway, and after 60
			// more it must be exactly 0.5 with the music still playing.
			Sound.FadeMusic(0, 0.5f, 1.0f);
			game.Run(15);
			float volume = MusicPlayer().Volume;
			Assert.True(volume > 0.5f && volume < 1.0f, volume.ToString());
			game.Run(60);
			Assert.True(Sound.IsPlayMusic(0));
			Assert.Equal(0.5f, MusicPlayer().Volume);
		}

		/// <summary>
		/// Reads the private static musicPlayer field of Sound by reflection so the test can check
		/// its volume.
		/// </summary>
		static Sce.PlayStation.Core.Audio.BgmPlayer MusicPlayer()
		{
			var field = typeof(Sound).GetField("musicPlayer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
			return (Sce.PlayStation.Core.Audio.BgmPlayer)field.GetValue(null);
		}
	}
}
