// Stand-in for the sound manager library: SoundDuckingSetting, whether a sound lowers the others.
public enum SoundDuckingSetting
{
	DoNotDuck
}
