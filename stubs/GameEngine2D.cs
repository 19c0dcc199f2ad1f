// Stand-in for the PlayStation Mobile SDK (Sce.PlayStation.HighLevel.GameEngine2D): a scene graph whose
// render lists the drawn nodes, and a director that steps time and scheduled functions by a fixed
// 1/59.94 s.
using System;
using System.Collections.Generic;
using System.Globalization;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace Sce.PlayStation.HighLevel.GameEngine2D
{
	public delegate void DSchedulerFunc(float dt);

	public class Node
	{
		public Vector2 Position;
		public Vector2 Scale = new Vector2(1.0f, 1.0f);
		float Angle;
		public bool Visible = true;
		public Node Parent { get; private set; }

		// Children in draw order; equal orders keep the order they were added in.
		List<Node> children = new List<Node>();
		List<int> orders = new List<int>();

		public void AddChild(Node child, int order = 0)
		{
			if (child.Parent != null) {
				throw new InvalidOperationException("the node already has a parent");
			}
			int index = orders.FindLastIndex(o => o <= order) + 1;
			children.Insert(index, child);
			orders.Insert(index, order);
			child.Parent = this;
		}

		public void RemoveChild(Node child, bool doCleanup)
		{
			int index = children.IndexOf(child);
			if (index < 0) return;
			children.RemoveAt(index);
			orders.RemoveAt(index);
			child.Parent = null;
			if (doCleanup) child.Cleanup();
		}

		/// <summary>
		/// The angle is stored but never reaches the drawn line, whereas GameEngine2D turns the
		/// node.
		/// </summary>
		public void Rotate(float angle)
		{
			Angle += angle;
		}

		public void Schedule(DSchedulerFunc func)
		{
			Director.scheduled.Add(new KeyValuePair<Node, DSchedulerFunc>(this, func));
		}

		public void UnscheduleAll()
		{
			Director.scheduled.RemoveAll(s => s.Key == this);
		}

		public virtual void Cleanup()
		{
			UnscheduleAll();
			foreach (Node child in children) {
				child.Parent = null;
				child.Cleanup();
			}
			children.Clear();
			orders.Clear();
		}

		internal void Draw(List<string> screen)
		{
			if (!Visible) return;
			DrawSelf(screen);
			foreach (Node child in children) {
				child.Draw(screen);
			}
		}

		internal virtual void DrawSelf(List<string> screen)
		{
		}
	}

	public struct TRS
	{
		public Vector2 S;
	}

	public class SpriteBase : Node
	{
		public TextureInfo TextureInfo;
		public Vector4 Color = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);
		public BlendMode BlendMode;
		public TRS Quad;
		Vector2 Center;

		public void CenterSprite(Vector2 center)
		{
			Center = center;
		}

		internal string Tile;

		internal override void DrawSelf(List<string> screen)
		{
			if (TextureInfo == null) return;
			screen.Add(string.Format(CultureInfo.InvariantCulture, "{0} tile={1} pos={2:0.##},{3:0.##} scale={4:0.##},{5:0.##} alpha={6:0.##}",
				TextureInfo.Texture.FileName, Tile, Position.X, Position.Y, Scale.X, Scale.Y, Color.A));
		}
	}

	public class SpriteTile : SpriteBase
	{
		public Vector2i TileIndex2D;

		public SpriteTile()
		{
		}

		public SpriteTile(TextureInfo textureInfo)
		{
			TextureInfo = textureInfo;
		}

		internal override void DrawSelf(List<string> screen)
		{
			Tile = TileIndex2D.X + "," + TileIndex2D.Y;
			base.DrawSelf(screen);
		}
	}

	public class SpriteUV : SpriteBase
	{
		public SpriteUV(TextureInfo textureInfo)
		{
			TextureInfo = textureInfo;
			Tile = "-";
		}
	}

	public class Camera2D
	{
		float Height;
		Vector2 Center;

		/// <summary>
		/// The view is fixed at height 480 centred on 427,240 rather than read from the actual
		/// viewport.
		/// </summary>
		public void SetViewFromViewport()
		{
			SetViewFromHeightAndCenter(480, new Vector2(427, 240));
		}

		public void SetViewFromHeightAndCenter(float height, Vector2 center)
		{
			Height = height;
			Center = center;
		}
	}

	public class Scene : Node
	{
		public Camera2D Camera2D = new Camera2D();

		public Camera2D Camera {
			get { return Camera2D; }
		}
	}

	public class GraphicsContextAlpha
	{
		public GraphicsContext Context;
	}

	public class Director
	{
		const float FRAME_TIME = 1.0f / 59.94f;

		internal static List<KeyValuePair<Node, DSchedulerFunc>> scheduled = new List<KeyValuePair<Node, DSchedulerFunc>>();

		public static Director Instance { get; private set; }

		public GraphicsContextAlpha GL = new GraphicsContextAlpha();
		public double DirectorTime { get; private set; }
		Scene scene;

		/// <summary>
		/// Both capacities are ignored here. GameEngine2D uses them to size its buffers.
		/// </summary>
		public static void Initialize(uint spritesCapacity, uint drawHelpersCapacity, GraphicsContext context)
		{
			Instance = new Director();
			Instance.GL.Context = context;
			scheduled.Clear();
		}

		public static void Terminate()
		{
			Instance = null;
		}

		public void RunWithScene(Scene scene, bool manualLoop)
		{
			this.scene = scene;
		}

		/// <summary>
		/// One fixed step: the clock and every scheduled function move on by 1/59.94 s.
		/// </summary>
		public void Update()
		{
			DirectorTime += FRAME_TIME;
			foreach (var s in scheduled.ToArray()) {
				s.Value(FRAME_TIME);
			}
		}

		/// <summary>
		/// Instead of drawing, this writes one text line per visible sprite into the context's back
		/// buffer.
		/// </summary>
		public void Render()
		{
			var screen = GL.Context.backBuffer;
			screen.Clear();
			scene.Draw(screen);
		}

		public void PostSwap()
		{
		}
	}
}
