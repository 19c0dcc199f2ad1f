/*
 * Checks that a sprite joins Graphics.Scene only when it is both displayed and given a priority,
 * and that a looping animation continues from a pattern set by hand.
 */
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Xunit;

namespace Pritalor.Tests
{
	public class SpriteTests
	{
		/// <summary>
		/// Runs a Game first, then loads the number texture split into the given tile grid.
		/// </summary>
		static Sprite NewSprite(Vector2i tiles)
		{
			new Game("x5\n").Run(5);
			var layer = new SpriteLayer();
			layer.LoadTexture("game/image/number", tiles);
			return layer.CreateSprite("s", "game/image/number");
		}

		[Fact]
		public void SpriteWithNoPriorityStaysOutOfTheSceneUntilItHasOne()
		{
			var sprite = NewSprite(new Vector2i(10, 1));
			sprite.SetStatus(Sprite.STATUS_DISP);
			// Setting the display status twice must still leave a sprite with no priority outside
			// the scene.
			sprite.SetStatus(Sprite.STATUS_DISP);
			Assert.Null(sprite.Parent);
			sprite.SetPriority(900);
			Assert.Same(Graphics.Scene, sprite.Parent);
			sprite.UnSetStatus(Sprite.STATUS_DISP);
			Assert.Null(sprite.Parent);
		}

		[Fact]
		public void PatternOfAnAnimationGoesOnFromItsStep()
		{
			var sprite = NewSprite(new Vector2i(10, 1));
			sprite.SetSpriteAnime(Sprite.ANIME_LOOP, 6, 8, 0.5f);
			sprite.SetPattern(7);
			// 0.1 is less than the 0.5 step, so the pattern stays at 7; the next 0.5 passes a step
			// and moves it to 8, inside the 6 to 8 loop.
			sprite.SpriteProc(0.1f);
			Assert.Equal(7, sprite.TileIndex2D.X);
			sprite.SpriteProc(0.5f);
			Assert.Equal(8, sprite.TileIndex2D.X);
		}
	}
}
