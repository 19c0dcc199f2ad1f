/*
 * Runs one round as a task. All the round's pieces share one SpriteLayer. INIT creates the cube
 * and player, starts InfoDisplay and PritalorCharacter as LOW child tasks, wires them to the
 * player, and starts the game music looping. PLAY updates the player until IsEnd, then fades the
 * music out. END keeps updating for END_WAIT seconds before ending. Term releases the player, the
 * tasks and the layer, and is left to the owner to call.
 */
namespace Pritalor
{
	/// <summary>
	/// The play screen: builds the round (board, player, info display and mascots), runs it until
	/// its end banner has been shown, and releases it in Term.
	/// </summary>
	class PritalorPlay : Task
	{
		enum PlayStatus {
			INIT = 0,
			PLAY,
			END,
		}
		// 終わりのバナーを見せる時間（秒）
		private const float END_WAIT = 2.0f;

		internal SpriteLayer spriteLayer;
		internal PritalorCube pritalorCube;
		internal PritalorPlayer pritalorPlayer;
		internal InfoDisplay infoDisplay;
		internal PritalorCharacter pritalorCharacter;

		public PritalorPlay()
		{
			SetProcess(PlayMain);
		}

		/// <summary>
		/// 終了（スプライトとテクスチャを解放）
		/// </summary>
		public void Term()
		{
			pritalorPlayer.Term();
			// DeleteTask runs before the layer's sprites and textures are deleted. The field is
			// then nulled, so the layer cannot be reused after Term.
			DeleteTask();
			spriteLayer.DeleteSprite();
			spriteLayer.DeleteTexture();
			spriteLayer = null;
		}

		private void PlayMain(Task task)
		{
			switch (task.GetStatus()) {
			case (int)PlayStatus.INIT:
				// One loading frame is shown before the round's assets load.
				Graphics.UpdateNowLoading();
				spriteLayer = new SpriteLayer();
				// 盤面の背景
				spriteLayer.LoadTexture("game/image/bg_game");
				Sprite bg = spriteLayer.CreateSprite("bg", "game/image/bg_game");
				bg.SetCenter(0.5f, 0.5f);
				bg.SetPosition(0.0f, 0.0f);
				bg.SetPriority(100);

				pritalorCube = new PritalorCube();
				pritalorPlayer = new PritalorPlayer();
				infoDisplay = CreateTask<InfoDisplay>("InfoDisplay", LOW);
				pritalorCharacter = CreateTask<PritalorCharacter>("GameCharacter", LOW);
				// The cube, info display and character receive the player first. The player is
				// initialised last, because it takes all three.
				pritalorCube.InitCube(pritalorPlayer, spriteLayer);
				infoDisplay.InitInfoDisplay(pritalorPlayer, spriteLayer);
				pritalorCharacter.InitCharacter(pritalorPlayer, spriteLayer);
				pritalorPlayer.InitPlayer(pritalorCube, pritalorCharacter, infoDisplay, spriteLayer);

				Sound.LoadMusic(0, "music/game");
				Sound.PlayMusic(0);
				Sound.SetMusicloop(0);
				task.SetNextStatus();
				break;
			case (int)PlayStatus.PLAY:
				pritalorPlayer.Update();
				if (pritalorPlayer.IsEnd()) {
					Sound.StopMusic(1.0f);
					task.SetNextStatus();
				}
				break;
			case (int)PlayStatus.END:
				// The player keeps updating during END so the end banner still animates.
				pritalorPlayer.Update();
				// AddTimer adds each frame's seconds, so at about 60 frames per second END_WAIT is
				// roughly 120 frames.
				if (task.AddTimer(Environ.GetSecPerFrame(1.0f)) >= END_WAIT) {
					EndProcess();
				}
				break;
			}
		}
	}
}
