/*
 * Shows an animated loading screen while loads block the normal frame loop. InitNowLoading builds
 * a background cut into four tiles and a "now loading" sprite, and UpdateNowLoading draws and
 * presents one frame with them visible. UpdateNowLoading uses the sprites and timer that
 * InitNowLoading sets up, so InitNowLoading must run first.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using app_graph = Sce.PlayStation.HighLevel.GameEngine2D;
using app_grph = Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace Pritalor
{
	public static partial class Graphics
	{
		// ローディング表示のパターン数と切り替え間隔（ミリ秒）
		private const int	NOW_LOADING_PATTERN = 4;
		private const double	NOW_LOADING_INTERVAL = 100.0;

		// ★★★★★★★★★★★★★★★★★★★☆
		// ローディング準備
		private static void InitNowLoading()
		{
			// The loading sprites stay in Scene but hidden: only the frames UpdateNowLoading presents
			// show them.
			loadingBgTexture = new Texture2D("/Application/data/loading/loading_bg.png", false);
			// The texture is split into NOW_LOADING_PATTERN columns and one row, so the X of
			// TileIndex2D picks the frame.
			loadingBgTextureInfo = new app_grph.TextureInfo(loadingBgTexture, new app_grph.Vector2i(NOW_LOADING_PATTERN, 1));
			loadingBgSprite = new app_graph.SpriteTile(loadingBgTextureInfo);
			loadingBgSprite.Position = new Vector2(427.0f, 240.0f);
			loadingBgSprite.Visible = false;
			// The orders 1000 and 1001 put the text above the background and both after children
			// added with lower orders.
			Scene.AddChild(loadingBgSprite, 1000);
			loadingTexture = new Texture2D("/Application/data/loading/now_loading.png", false);
			loadingTextureInfo = new app_grph.TextureInfo(loadingTexture);
			loadingSprite = new app_graph.SpriteUV(loadingTextureInfo);
			loadingSprite.Position = new Vector2(427.0f, 240.0f);
			loadingSprite.Visible = false;
			Scene.AddChild(loadingSprite, 1001);
			nowLoadingPattern = 0;
			nowLoadingTimer.Reset();
			UpdateNowLoading();
		}
		// ★★★★★★★★★★★★★★★★★★★☆
		// ローディング表示（読み込みの合間に呼ぶ）
		public static void UpdateNowLoading()
		{
			// The frame only advances once 100 ms have passed since the last change, so calls
			// closer together repeat a frame. The pattern runs 0, 1, 2, 3, 0.
			if (nowLoadingTimer.Milliseconds() >= NOW_LOADING_INTERVAL) {
				nowLoadingPattern = (nowLoadingPattern + 1) % NOW_LOADING_PATTERN;
				nowLoadingTimer.Reset();
			}
			loadingBgSprite.TileIndex2D = new app_grph.Vector2i(nowLoadingPattern, 0);
			// 表示して1フレーム出す
			loadingBgSprite.Visible = true;
			loadingSprite.Visible = true;
			// Render, swap and PostSwap present a frame outside the normal loop, which is what
			// keeps the screen moving during a long load.
			app_graph.Director.Instance.Render();
			app_graph.Director.Instance.GL.Context.SwapBuffers();
			app_graph.Director.Instance.PostSwap();
			// Hiding the sprites again keeps them out of frames that the normal loop draws.
			loadingBgSprite.Visible = false;
			loadingSprite.Visible = false;
		}
	}
}
