// Stand-in for the sound manager library: SongCallBack, called when a sound ends. Never called
// here, since no sound plays.
public delegate void SongCallBack();
