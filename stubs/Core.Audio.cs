// Stand-in for the PlayStation Mobile SDK (Sce.PlayStation.Core.Audio): opens the sound and music
// files (a missing one throws, as on the device), keeps each player's state and prints what is played.
using System;
using System.IO;

namespace Sce.PlayStation.Core.Audio
{
	public class Sound : IDisposable
	{
		internal string FileName;

		public Sound(string filename)
		{
			File.OpenRead(filename).Dispose();
			FileName = filename;
		}

		public SoundPlayer CreatePlayer()
		{
			return new SoundPlayer(this);
		}

		public void Dispose()
		{
		}
	}

	public class SoundPlayer : IDisposable
	{
		Sound sound;
		public float Volume = 1.0f;
		public bool Loop;
		internal bool Playing;

		internal SoundPlayer(Sound sound)
		{
			this.sound = sound;
		}

		public void Play()
		{
			Playing = true;
			Console.WriteLine("sound: " + sound.FileName);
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

	public class Bgm : IDisposable
	{
		internal string FileName;

		public Bgm(string filename)
		{
			File.OpenRead(filename).Dispose();
			FileName = filename;
		}

		public BgmPlayer CreatePlayer()
		{
			return new BgmPlayer(this);
		}

		public void Dispose()
		{
		}
	}

	public class BgmPlayer : IDisposable
	{
		Bgm bgm;
		public float Volume = 1.0f;
		public bool Loop;
		internal bool Playing;

		internal BgmPlayer(Bgm bgm)
		{
			this.bgm = bgm;
		}

		public void Play()
		{
			Playing = true;
			Console.WriteLine("music: " + bgm.FileName);
		}

		public void Stop()
		{
			Playing = false;
		}

		public void Pause()
		{
			Playing = false;
		}

		public void Resume()
		{
			Playing = true;
		}

		public void Dispose()
		{
			Stop();
		}
	}
}
