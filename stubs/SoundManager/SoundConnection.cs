// Stand-in for the sound manager library: SoundConnection, the music set for one level (scene).
// Plain: no level has music set up here, so none is ever made.
public class SoundConnection
{
}
