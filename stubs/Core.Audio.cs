// Stand-in for the PlayStation Mobile SDK (Sce.PlayStation.Core.Audio): opens the sound and music
// files (a missing one throws, as on the device), keeps each player's state and prints what is played.
using System;
using System.IO;

namespace Sce.PlayStation.Core.Audio
{
	/// <summary>
	/// A sound or music file, opened once to check it is there.
	/// </summary>
	public abstract class AudioFile : IDisposable
	{
		internal string FileName;

		protected AudioFile(string filename)
		{
			File.OpenRead(filename).Dispose();
			FileName = filename;
		}

		public void Dispose()
		{
		}
	}

	/// <summary>
	/// Keeps play state, volume and loop; Play prints what it plays.
	/// </summary>
	public abstract class AudioPlayer : IDisposable
	{
		string playing;
		internal bool Playing;
		public float Volume = 1.0f;
		public bool Loop;

		protected AudioPlayer(string playing)
		{
			this.playing = playing;
		}

		public void Play()
		{
			Playing = true;
			Console.WriteLine(playing);
		}

		public void Stop()
		{
			Playing = false;
		}

		public void Dispose()
		{
			Stop();
		}
	}

	public class Sound : AudioFile
	{
		public Sound(string filename) : base(filename)
		{
		}

		public SoundPlayer CreatePlayer()
		{
			return new SoundPlayer(this);
		}
	}

	public class SoundPlayer : AudioPlayer
	{
		internal SoundPlayer(Sound sound) : base("sound: " + sound.FileName)
		{
		}
	}

	public class Bgm : AudioFile
	{
		public Bgm(string filename) : base(filename)
		{
		}

		public BgmPlayer CreatePlayer()
		{
			return new BgmPlayer(this);
		}
	}

	public class BgmPlayer : AudioPlayer
	{
		internal BgmPlayer(Bgm bgm) : base("music: " + bgm.FileName)
		{
		}

		public void Pause()
		{
			Playing = false;
		}

		public void Resume()
		{
			Playing = true;
		}
	}
}
