/*
 * Runs the title as a task. INIT shows the picture and the press-start sprite and loops the title
 * music. WAIT blinks the press-start prompt and, on Enter or Start, fades the music over
 * MUSIC_FADE. FADE frees everything and ends only once the music has stopped, so the next screen
 * never starts over the title music.
 */
namespace Pritalor
{
	/// <summary>
	/// The title screen: the title picture and a blinking "press start"; Enter or Start goes on
	/// once the title music has faded out.
	/// </summary>
	class PritalorTitle : Task
	{
		enum TitleStatus {
			INIT = 0,
			WAIT,
			FADE,
		}
		// 音楽のフェードアウト（秒）
		private const float MUSIC_FADE = 0.5f;

		private SpriteLayer spriteLayer;
		private PadInfo padInfo;
		private Sprite pressStartSprite;

		public PritalorTitle()
		{
			SetProcess(TitleMain);
		}

		private void TitleMain(Task task)
		{
			switch (task.GetStatus()) {
			case (int)TitleStatus.INIT:
				spriteLayer = new SpriteLayer();
				spriteLayer.LoadTexture("title/title_bg");
				spriteLayer.LoadTexture("title/press_start");
				Sprite[] sprite = spriteLayer.CreateSprite(new SpriteLayer.SpriteInfo[] {
					new SpriteLayer.SpriteInfo(100, 0.0f, 0.0f, "title/title_bg"),
					new SpriteLayer.SpriteInfo(110, 0.0f, -0.6f, "title/press_start"),
				});
				// Index 1 is the press_start entry, the second in the array passed above.
				pressStartSprite = sprite[1];
				padInfo = new PadInfo();
				Sound.LoadMusic(0, "music/title");
				Sound.PlayMusic(0);
				Sound.SetMusicloop(0);
				task.SetNextStatus();
				break;
			case (int)TitleStatus.WAIT:
				// 0.5秒ごとに点滅
				if (task.AddTimer(Environ.GetSecPerFrame(1.0f)) >= 1.0f) task.SetTimer(0.0f);
				// The timer is wound back at 1.0 s, so the prompt is opaque for the first half of
				// each second and transparent for the second.
				pressStartSprite.SetColor(1.0f, 1.0f, 1.0f, task.GetTimer() < 0.5f ? 1.0f : 0.0f);
				if (padInfo.IsEnter() || padInfo.IsTrigger(PadInfo.KEY_START)) {
					Sound.PlaySound(0, "SE_decide");
					Sound.StopMusic(MUSIC_FADE);
					task.SetNextStatus();
				}
				break;
			case (int)TitleStatus.FADE:
				// The pad and sprites stay alive until the fade finishes, so presses during the
				// fade do nothing.
				if (!Sound.IsPlayMusic(0)) {
					padInfo.Term();
					spriteLayer.DeleteSprite();
					spriteLayer.DeleteTexture();
					EndProcess();
				}
				break;
			}
		}
	}
}
