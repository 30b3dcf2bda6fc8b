/// <summary>
/// Maps a value linearly from one range to another, with the identity map as the default. For
/// example, with input 0..10 and output 0..100, the slope is 10 and the offset 0, so GetValueAt(5)
/// returns 50.
/// </summary>
public class LinearFunction2D
{
	private float _fA;
	private float _fB;

	public LinearFunction2D ()
	{
		Redefine( 0f, 1f, 0f, 1f );
	}

	public LinearFunction2D (float fInMin, float fInMax, float fOutMin, float fOutMax)
	{
		Redefine( fInMin, fInMax, fOutMin, fOutMax );
	}

	public void Redefine (float fInMin, float fInMax, float fOutMin, float fOutMax)
	{
		_fA = (fOutMin - fOutMax) / (fInMin - fInMax);
		_fB = fOutMin - fInMin * _fA;
	}

	public float GetValueAt (float fVariable)
	{
		return _fA * fVariable + _fB;
	}
}
