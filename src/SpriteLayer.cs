/*
 * Owns the textures and sprites of one layer, keyed so they can be found and released later.
 * LoadTexture reads a PNG from the application data folder and stores both the Texture2D and its
 * tiled TextureInfo under the given name. Sprite.SetTexture(string) later looks that name up
 * through SearchTexture. CreateSprite builds sprites that point back at this layer and keeps them
 * in a list. The DeleteSprite overloads take sprites out of the scene, stop their schedules and
 * drop them from the list.
 */
using System.Collections.Generic;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Pritalor
{
	/// <summary>
	/// スプライト一括管理クラス
	/// 
	/// テクスチャ、スプライトの作成、廃棄、検索
	/// </summary>
	public class SpriteLayer
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SpriteLayer()
		{
		}

		/// <summary>
		/// デストラクタ
		/// </summary>
		~SpriteLayer()
		{
		}
		
		/// <summary>
		/// テクスチャのロード
		/// </summary>
		/// <param name="filename">テクスチャファイル名</param>
		/// <param name="divide">分割数</param>
		/// <returns>ロードしたテクスチャ</returns>
		public TextureInfo LoadTexture(string filename, Vector2i divide)
		{
			// The name is given without folder or extension, which this line adds.
			string path = "/Application/data/" + filename + ".png";
			textureList[filename] = new Texture2D(path, false);
			// divide is the tile grid, and Sprite sizes its quad as the texture size divided by
			// it, so a 256x128 image split 4 by 2 gives 64x64 tiles.
			TextureInfo tex = new TextureInfo(textureList[filename], divide);
			textureInfoList[filename] = tex;
			return tex;
		}

		/// <summary>
		/// テクスチャのロード
		/// </summary>
		/// <param name="filename">テクスチャファイル名</param>
		/// <returns>ロードしたテクスチャ</returns>
		public TextureInfo LoadTexture(string filename)
		{
			return LoadTexture(filename, new Vector2i(1, 1));
		}

		/// <summary>
		/// テクスチャの削除
		/// </summary>
		/// <param name="filename">テクスチャファイル名</param>
		public void DeleteTexture(string filename)
		{
			// The dictionary indexer throws for a name that was never loaded, before anything is
			// disposed.
			textureList[filename].Dispose();
			textureInfoList[filename].Dispose();
			textureList.Remove(filename);
			textureInfoList.Remove(filename);
		}

		/// <summary>
		/// 全テクスチャの削除
		/// </summary>
		public void DeleteTexture()
		{
			foreach (KeyValuePair<string, TextureInfo> p in textureInfoList) {
				p.Value.Dispose();
			}
			textureInfoList.Clear();
			foreach (KeyValuePair<string, Texture2D> p in textureList) {
				p.Value.Dispose();
			}
			textureList.Clear();
		}

		/// <summary>
		/// テクスチャの検索
		/// </summary>
		/// <param name="filename">テクスチャファイル名</param>
		/// <returns>検索したテクスチャ</returns>
		public TextureInfo SearchTexture(string filename)
		{
			// Throws for a name that is not loaded, so a texture must be loaded before a sprite is
			// given it by name.
			return textureInfoList[filename];
		}


		/// <summary>
		/// スプライトの生成
		/// </summary>
		/// <returns>生成したスプライト</returns>
		public Sprite CreateSprite()
		{
			Sprite sprite = new Sprite(this);
			spriteList.Add(sprite);
			return sprite;
		}

		/// <summary>
		/// スプライトの生成
		/// </summary>
		/// <param name="name">スプライトの名前</param>
		/// <returns>生成したスプライト</returns>
		public Sprite CreateSprite(string name)
		{
			Sprite sprite = CreateSprite();
			sprite.SetName(name);
			return sprite;
		}

		/// <summary>
		/// スプライトの生成
		/// </summary>
		/// <param name="name">スプライトの名前</param>
		/// <param name="texture">スプライトのテクスチャ</param>
		/// <returns>生成したスプライト</returns>
		public Sprite CreateSprite(string name, string texture)
		{
			Sprite sprite = CreateSprite();
			sprite.SetName(name);
			sprite.SetTexture(texture);
			return sprite;
		}

		public class SpriteInfo
		{
			public int	priority;
			public string	name;
			public float	x, y;
			public string	texture;
			public int	pattern;
			public SpriteInfo()
			{
			}
			public SpriteInfo(int pri, float xpos, float ypos, string tex, int ptn = 0)
			{
				priority = pri;
				name = "";
				x = xpos;
				y = ypos;
				texture = tex;
				pattern = ptn;
			}
			public SpriteInfo(int pri, string str, float xpos, float ypos, string tex, int ptn = 0)
			{
				priority = pri;
				name = str;
				x = xpos;
				y = ypos;
				texture = tex;
				pattern = ptn;
			}
		}

		/// <summary>
		/// スプライトの生成
		/// </summary>
		/// <param name="info_list">スプライト情報</param>
		/// <returns>生成したスプライト</returns>
		public Sprite[]	CreateSprite(SpriteInfo[] info_list)
		{
			Sprite[] sprite_list = new Sprite[info_list.Length];
			int index = 0;
			foreach (SpriteInfo info in info_list) {
				Sprite sprite = CreateSprite();
				sprite_list[index] = sprite;
				index++;
				sprite.SetName(info.name);
				sprite.SetTexture(info.texture);
				sprite.SetPosition(info.x, info.y);
				sprite.SetPattern(info.pattern);
				// Each sprite is centred on its position, and Sprite.SetPosition maps x 0.5, y 0
				// to pixel (547, 240).
				sprite.SetCenter(0.5f, 0.5f);
				// A negative priority keeps the sprite out of the scene until a later SetPriority
				// call.
				if (info.priority > -1) {
					sprite.SetPriority(info.priority);
				}
			}

			return sprite_list;
		}

		/// <summary>
		/// スプライトの削除
		/// </summary>
		/// <param name="name">スプライトの名前</param>
		public void DeleteSprite(string name)
		{
			// SearchSprite returns a new array, so removing each match from spriteList does not
			// disturb this loop; if nothing matches, nothing is deleted.
			Sprite[] s = SearchSprite(name);
			DeleteSprite(s);
		}

		/// <summary>
		/// スプライトの削除
		/// </summary>
		/// <param name="sprite">削除するスプライト</param>
		public void DeleteSprite(Sprite sprite)
		{
			// Dispose only unschedules, so the sprite is taken out of the scene first.
			Graphics.Scene.RemoveChild(sprite, false);
			sprite.Dispose();
			spriteList.Remove(sprite);
		}

		/// <summary>
		/// スプライトの削除
		/// </summary>
		/// <param name="sprite">削除するスプライト</param>
		public void DeleteSprite(Sprite[] sprite)
		{
			for (int i=0; i < sprite.GetLength(0) ; i++) {
				DeleteSprite(sprite[i]);
			}
		}

		/// <summary>
		/// スプライトの削除
		/// </summary>
		public void DeleteSprite()
		{
			// The list is cleared once after the loop, because removing items while enumerating it
			// would throw.
			foreach (Sprite s in spriteList) {
				Graphics.Scene.RemoveChild(s, false);
				s.Dispose();
			}
			spriteList.Clear();
		}

		/// <summary>
		/// スプライトの検索
		/// </summary>
		/// <param name="name">検索対象のスプライトの名前</param>
		/// <returns>検索したスプライト</returns>
		public Sprite[] SearchSprite(string name)
		{
			List<Sprite> s_list = new List<Sprite>();
			foreach (Sprite s in spriteList) {
				// Matches by exact string equality and returns the sprites in creation order.
				if (s.GetName() == name) {
					s_list.Add(s);
				}
			}
			return s_list.ToArray();
		}

		// スプライトデータ
		private List<Sprite> spriteList = new List<Sprite>();
		// テクスチャデータ
		private Dictionary<string, Texture2D> textureList = new Dictionary<string, Texture2D>();
		// テクスチャインフォデータ
		private Dictionary<string, TextureInfo> textureInfoList = new Dictionary<string, TextureInfo>();
	}
}
