/*
 * Sets up the graphics context, the UI system and the GameEngine2D Director with one scene and a
 * 2D camera, then starts the loading display. Each frame, Swap feeds touch and pad input to the UI
 * and renders it only while a dialog is shown. It updates and renders the scene, swaps buffers,
 * and records the elapsed milliseconds. Term releases the loading resources, then the scene,
 * context and Director.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;
using app_graph = Sce.PlayStation.HighLevel.GameEngine2D;
using app_grph = Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.UI;

namespace Pritalor
{
	public static partial class Graphics
	{
		// ★★★★★★★★★★★★★★★★★★★☆
		// 描画ライブラリ初期化
		public static void Init ()
		{
			// 初期化
			graphicsContext = new GraphicsContext();
			// UISystem and Director share this one GraphicsContext, so it is disposed only in
			// Term.
			UISystem.Initialize(graphicsContext);
			// Capacities come from sprites_capacity (512) and draw_helpers_capacity (400).
			app_graph.Director.Initialize(sprites_capacity, draw_helpers_capacity, graphicsContext);
			// バックカラー設定
			app_graph.Director.Instance.GL.Context.SetClearColor(app_grph.Colors.Black);
			
			// シーンの定義（必要な数だけ。最初にシーン数分定義する）
			Graphics.Scene = new app_graph.Scene();
			// カメラの定義
			Graphics.Scene.Camera.SetViewFromViewport();
			// The view is 480 units high, centered at (427, 240), so y runs from 0 to 480 and x is
			// centered on 427.
			Graphics.Scene.Camera2D.SetViewFromHeightAndCenter(480, new Vector2(427, 240));
			app_graph.Director.Instance.RunWithScene(Graphics.Scene, true);
			// ローディング
			InitNowLoading();
		}
		// ★★★★★★★★★★★★★★★★★★★☆
		// 描画ライブラリ終了
		public static void Term ()
		{
			// Runs while Scene still exists, because DisposeNowLoading removes its sprites from
			// Scene.
			DisposeNowLoading();
			// シーンの定義の削除
			Graphics.Scene.Cleanup();
			Graphics.Scene = null;
			// 終了
			graphicsContext.Dispose();
			graphicsContext = null;
			app_graph.Director.Terminate();
		}
		// ★★★★★★★★★★★★★★★★★★★☆
		// 描画
		public static void Swap ()
		{
			// UI要素の更新
			if (Dialog.IsDisp()) {
				// Input reaches UISystem only while a dialog is displayed.
				List<TouchData> touch = Touch.GetData(0);
				GamePadData inputs = Input.GetPadData();
				UISystem.Update(touch, ref inputs);
			}
			// シーングラフのアップデート処理を行う
			app_graph.Director.Instance.Update();
			// レンダー処理を行う
			app_graph.Director.Instance.Render();
			// UIレンダー処理
			if (Dialog.IsDisp()) {
				UISystem.Render();
			}
			// フレームバッファを入れ替える
			app_graph.Director.Instance.GL.Context.SwapBuffers();
			// Director's post-swap step follows SwapBuffers.
			app_graph.Director.Instance.PostSwap();
			// タイマーリフレッシュ↓
			frameTime = graphicsTimer.Milliseconds();
			graphicsTimer.Reset();
		}
		// ★★★★★★★★★★★★★★★★★★★☆
		// 最後のフレーム時間取得
		public static double GetFrameTime ()
		{
			return frameTime;
		}
		
		// ★★★★★★★★★★★★★★★★★★★☆
		// ローディングに使用したテクスチャデータ等の解放
		private static void DisposeNowLoading()
		{
			// loadingSprite doubles as the "loaded" flag: a second call does nothing. The
			// background sprite is assumed to exist whenever the foreground one does.
			if (loadingSprite != null) {
				Scene.RemoveChild(loadingSprite, false);
				loadingTextureInfo.Dispose();
				loadingTexture.Dispose();
				loadingSprite = null;
				loadingTextureInfo = null;
				loadingTexture = null;
				Scene.RemoveChild(loadingBgSprite, false);
				loadingBgTextureInfo.Dispose();
				loadingBgTexture.Dispose();
				loadingBgSprite = null;
				loadingBgTextureInfo = null;
				loadingBgTexture = null;
			}
		}
		
		// 描画システム用のメモリ確保量
		static uint					sprites_capacity		= 512;
		/// <summary>
		/// Passed to Director.Initialize as its sprite and draw-helper capacities.
		/// </summary>
		static uint					draw_helpers_capacity	= 400;
		// グラフィックスコンテキスト
		static private GraphicsContext	graphicsContext;
		// システムに与える描画変数（他の描画システムは別クラスで作ろう。ここは消すべからず）
		static private app_grph.Timer	graphicsTimer = new app_grph.Timer();
		// シーン
		public static app_graph.Scene	Scene;
		// 前回描画処理による所要時間（ミリ秒単位）
		static private double		frameTime;
		
		// ローディングのタイマー
		static private app_grph.Timer nowLoadingTimer = new app_grph.Timer();
		// ローディング用のテクスチャ
		static private Texture2D				loadingTexture;
		/// <summary>
		/// Texture, its info and sprite for the loading display; all three are disposed or cleared
		/// together in DisposeNowLoading.
		/// </summary>
		static private app_grph.TextureInfo		loadingTextureInfo;
		static private app_graph.SpriteUV		loadingSprite;
		static private Texture2D				loadingBgTexture;
		/// <summary>
		/// The background set for the loading display, released after the foreground set.
		/// </summary>
		static private app_grph.TextureInfo		loadingBgTextureInfo;
		static private app_graph.SpriteTile		loadingBgSprite;
		
		// 今何を表示しているかを示すID
		static private int	nowLoadingPattern;
	}
}
