using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MathUtils
{
	#region Rounding
	
	/// <summary>
	/// Rounds by formatting to a fixed-point string and parsing it back, so the result follows the
	/// current culture's decimal separator on both sides.
	/// </summary>
	public static float RoundToNumberOfDecimalPlaces( float value, int decimalPlaces )
	{
		return float.Parse( value.ToString( "F" + decimalPlaces ) );
	}

	/// <summary>
	/// Keeps the leading digits of value and zeroes the rest; e.g. 12345 with 2 is divided to
	/// 123.45 (stops at or below 100), truncated to 123, then times 10^2 gives 12300.
	/// </summary>
	public static int RoundToSignificantNumbers( float value, int iSignificantNumbers )
	{
		if (iSignificantNumbers == 0)
		{
			return 0;
		}
		
		int numberOfAddedZeros = 0;
		float newValue = value;
		// With 2 significant numbers maxRange is 100, so the loop stops once the value fits in at
		// most three digits.
		int maxRange = (int)Mathf.Pow(10, iSignificantNumbers);
		
		if (value >= 0)
		{
			while (newValue > maxRange)
			{
				newValue /= 10f;
				numberOfAddedZeros++;
			}
		}
		else
		{
			// Negative values shrink toward zero until they are no smaller than -maxRange.
			while (newValue < -maxRange)
			{
				newValue /= 10f;
				numberOfAddedZeros++;
			}
		}
		
		// The cast truncates toward zero, so digits are dropped rather than rounded.
		int newInt = (int)(newValue) * (int)Mathf.Pow(10, numberOfAddedZeros);
		return newInt;
	}
	
	#endregion
	
	#region Conversion
	
	public static Vector3 Vector3FromVector2(Vector2 v2)
	{
		return new Vector3(v2.x, v2.y, 0);
	}

	public static Vector2 Vector2FromVector3(Vector3 v3)
	{
		return new Vector2(v3.x,v3.y);
	}

	#endregion
	
	#region Algorithms
	
	public class Algorithms
	{		
		/// <summary>
		/// Returns the first element that no later element beats under comp; on an empty sequence
		/// Current holds no element.
		/// </summary>
		public static T Min<T>(IEnumerable<T> list, Comparison<T> comp)
		{
			IEnumerator<T> it = list.GetEnumerator();
		
			if (!it.MoveNext())
			{
			}
		
			T min = it.Current;
		
			while (it.MoveNext())
			{
				// Strictly greater keeps the earliest of equal minima.
				if (comp(min, it.Current) > 0) 
					min = it.Current;
			}
		
			return min;
		}

		public static T Max<T>(IEnumerable<T> list, Comparison<T> comp)
		{
			IEnumerator<T> it = list.GetEnumerator();

			if (!it.MoveNext())
			{
			}
		
			T max = it.Current;
		
			while (it.MoveNext())
			{
				// Strictly less keeps the earliest of equal maxima.
				if (comp(max, it.Current) < 0) 
					max = it.Current;
			}
		
			return max;
		}

		//the first Max call was giving a warning saying that it didn't have
		//  the right number of common type T's in the signature; so it calls
		//  the second one, as that has the explicit array as a parameter.  The
		//  rub is that the IEnumerator object in the first list adds a 5k
		//  cost to the file size (much like Regex) and therefore needs to be
		//  avoided where possible.  So this extra Max function is here for
		//  that reason. 
		public static T Max<T>(T[] array, Comparison<T> comparer)
		{			
			// The array must hold at least one element, since index 0 is read unconditionally.
			T max = array[0];
			
			for (int i = 1; i < array.Length; i++)
			{
				if (comparer(max, array[i]) < 0) 
					max = array[i];
			}
			
			return max;
		}
	}
	
	#endregion


	#region Camera Utilities

	public class CameraUtils
	{
		#region Lazy Data Types
		
		// it is common that at some point in a frame we need to
		//  pair a point in both gui and game coordinates.  This will keep track of the last
		//  calculated value.  if it is from the same frame, don't regenerate again
		class LazyData
		{
		    public int frame = -1;
		    public Vector3 data = Vector3.zero;
		}

		#endregion

		#region Coordinate Space Conversions

		// turns screen coordinates to world coordinates based on the camera
		// will return a vector of (0,0) if given one, also.
		public static Vector3 ScreenToWorldLength(Vector3 screenLength, BaseCamera camera)
		{
			// need to offset length for center of screen
			Vector3 screenPoint = new Vector3(Screen.width / 2.0f, Screen.height / 2.0f, 0);
			screenPoint += screenLength;
			
			// Shifting from the screen centre before converting, then removing the camera
			// position, turns a point conversion into a length conversion.
			screenPoint = camera.ScreenToWorldPosition(screenPoint);
			
			screenPoint -= camera.transform.position;
			
			return screenPoint;
		}

		public static Vector3 ScreenToWorldVector(Vector3 vector, BaseCamera camera)
		{
			// Difference of two converted points, so any camera translation cancels out.
			Vector3 start = camera.ScreenToWorldPosition(Vector3.zero);
			Vector3 end = camera.ScreenToWorldPosition(vector);
			
			return end - start;
		}
		
		public static Vector3 WorldToScreenLength(Vector3 worldLength, BaseCamera camera)
		{
			// need to offset length for center of screen start in world coordenates
			Vector2 screenPoint = camera.transform.position;
			screenPoint += new Vector2( worldLength.x, worldLength.y );
			
			// Mirror of ScreenToWorldLength: offset from the camera position in world space, then
			// measured from the screen centre.
			screenPoint = camera.WorldToScreenPosition(screenPoint);
			
			screenPoint -= new Vector2(Screen.width / 2.0f, Screen.height / 2.0f);
			
			return screenPoint;
		}

		#endregion Coordinate Space Conversions
		
		#region Others
		
		public static bool IsPointVisible(Vector3 pos, Camera camera)
		{
			Vector3 cameraPos = camera.transform.position;

			// Orthographic half-width is orthographicSize times aspect; points exactly on the edge
			// count as visible.
			if (Mathf.Abs(pos.x - cameraPos.x) > camera.orthographicSize * camera.aspect )
			{
				return false;
			}
			
			if (Mathf.Abs(pos.y - cameraPos.y) > camera.orthographicSize)
			{
				return false;
			}
			
			return true;
		}

		#endregion

		#region For use with GUI ONLY
		
		/// <summary>
		/// Maps a game-world point to the GUI camera's world space through shared screen
		/// coordinates, keeping the input z.
		/// </summary>
		public static Vector3 WorldPositionToGuiScreenPosition(Vector3 PointInWorld)
		{
			// convert to actual screen point
			Vector2 ScreenPoint = Singleton.CameraManager.GameCamera.WorldToScreenPosition(PointInWorld);
			
			// convert to world point of the gui camera
			Vector2 GuiPoint = Singleton.CameraManager.GUICamera.ScreenToWorldPosition(ScreenPoint);
			
			//cast to Vector3 and return with the original z value
			return new Vector3(GuiPoint.x, GuiPoint.y, PointInWorld.z);
		}
		
		#endregion
	}

	#endregion Camera Utilities

	#region Interpolation

	public class Interpolation
	{
		public struct ValueChange
		{
			public float _value;
			public float _timeLeft;
			
			public ValueChange(float value, float timeLeft)
			{
				_value = value;
				_timeLeft = timeLeft;
			}
		}

		/// <summary>
		/// Advances start toward stop by this frame's share of totalTime; call each frame with the
		/// returned value and time left until time left reaches 0.
		/// </summary>
		public static ValueChange InterpolateInRealTime(float start, float stop, float totalTime)
		{
			//good condition
			if (start == stop)
				return new ValueChange(stop, 0f);
			
			float originalTotalTime = totalTime;

			// When this frame's delta exceeds the remaining time, the target is returned at once.
			totalTime -= Singleton.TimeMachine.deltaTimeReal;
		
			//bad condition
			if (totalTime < 0)
			{
				return new ValueChange(stop, 0f);
			}

			float changeInDifference = stop - start;

			// E.g. start 0, stop 10, totalTime 2, delta 0.5 gives a step of 2.5 and 1.5 seconds
			// left.
			float changeInDirection = changeInDifference * 
									  (Singleton.TimeMachine.deltaTimeReal / originalTotalTime);
			
			// Only catches positive overshoot; for a decreasing change the step is negative and
			// this test never passes.
			if (Mathf.Abs(changeInDifference) < changeInDirection)
			{
				start = stop;
			}
			else
			{
				start += changeInDirection;
			}
			
			return new ValueChange(start, totalTime);
		}
	
		/// <summary>
		/// Same as InterpolateInRealTime but driven by game delta time.
		/// </summary>
		public static ValueChange InterpolateInGameTime(float start, float stop, float totalTime)
		{
			//good condition
			if (start == stop)
				return new ValueChange(stop, 0f);
			
			float originalTotalTime = totalTime;

			totalTime -= Singleton.TimeMachine.deltaTimeGame;
		
			//bad condition
			if (totalTime < 0)
			{
				return new ValueChange(stop, 0f);
			}

			float changeInDifference = stop - start;

			float changeInDirection = changeInDifference * 
									  (Singleton.TimeMachine.deltaTimeGame / originalTotalTime);
			
			if (Mathf.Abs(changeInDifference) < changeInDirection)
			{
				start = stop;
			}
			else
			{
				start += changeInDirection;
			}
			
			return new ValueChange(start, totalTime);
		}
	}
	
	#endregion

	#region Metrics

	public class Metrics
	{
		public static float distanceMaximumMetric(Vector3 v1, Vector3 v2)
		{
			float x = Mathf.Abs(v1.x - v2.x);
			float y = Mathf.Abs(v1.y - v2.y);
			float z = Mathf.Abs(v1.z - v2.z);

			return Mathf.Max(x,y,z);
		}

		public static float distanceXYMaximumMetric(Vector3 v1, Vector3 v2)
		{
			float x = Mathf.Abs(v1.x - v2.x);
			float y = Mathf.Abs(v1.y - v2.y);

			return Mathf.Max(x,y);
		}

		public static float distanceCityMetric(Vector3 v1, Vector3 v2)
		{
			float x = Mathf.Abs(v1.x - v2.x);
			float y = Mathf.Abs(v1.y - v2.y);
			float z = Mathf.Abs(v1.z - v2.z);
			
			return x + y + z;
		}

		public static float distanceXYCityMetric(Vector3 v1, Vector3 v2)
		{
			float x = Mathf.Abs(v1.x - v2.x);
			float y = Mathf.Abs(v1.y - v2.y);
			
			return x + y;
		}

	}
	#endregion

	#region Progress functions
	
	/// <summary>
	/// Easing curves taking progress 0..1 and returning 0 at 0 and 1 at 1.
	/// </summary>
	public class Progress
	{
		public static float Linear(float fTimeProgress)
		{
			return fTimeProgress;
		}
		
		public static float Accelerated(float fTimeProgress)
		{
			return fTimeProgress * fTimeProgress;
		}
		
		public static float DoubleAccelerated(float fTimeProgress)
		{
			return fTimeProgress * fTimeProgress * fTimeProgress * fTimeProgress;
		}
		
		public static float AcceleratedSlowdown(float fTimeProgress)
		{	
			if (fTimeProgress < 0.5f)
			{
				// Two halves meet at 0.5 with value 0.5: 0.25*2 and 1 - 0.25*2.
				return fTimeProgress * fTimeProgress * 2;
			}
			else
			{
				return 1 - (fTimeProgress - 1)*(fTimeProgress - 1)*2;
			}
		}
		
		public static float Slowdown(float fTimeProgress)
		{
			return 1 - (fTimeProgress - 1)*(fTimeProgress - 1);
		}
		
		public static float DoubleSlowdown(float fTimeProgress)
		{
			return 1 - (fTimeProgress - 1)*(fTimeProgress - 1)*(fTimeProgress - 1)*(fTimeProgress - 1);
		}
	}
	#endregion
	
	#region Random Number Generator
	
	public class Random
	{	
		//pseudorandom number generator
		public class PseudoRandomGenerator
		{
			uint _seed;
			const uint _randMax = 32767;
			
			public PseudoRandomGenerator(uint seed = 1)
			{
				_seed = seed;
			}
			
			public uint GetNext()
			{
				// Multiply-with-carry step on the low 16 bits plus the carry in the high bits; the
				// same seed always yields the same sequence.
				_seed = 36969 * (_seed & 65535) + (_seed >> 16);
				return _seed & _randMax;
			}

			public float Range(float min, float max)
			{
				// GetNext is at most 32767, so the result covers min to max inclusive.
				return (((float)GetNext()) / _randMax) * (max - min) + min;
			}
			
		};

		// static random number generator
		private static System.Random _random = new System.Random ();

		public static int Range(int min, int max)
		{
			//always give a chance to the max number
			return _random.Next(min, max+1);
		}
	
		public static float Range(float min, float max)
		{
			//avoid finding a chance that cant get generated
			if(min == max)
				return min;

			return min + (float)_random.NextDouble() * (max - min);
		}
	
		//gives a random variation around a number. e.g mid-point is +20/-20
		public static int About(int number, int variation)
		{
			return Range(number - variation, number + variation);
		}
	
		public static float About(float number, float variation)
		{
			return Range(number - variation, number + variation);
		}

		//returns a Boolean
		public static bool Bool()
		{
			// Range(0,1) is inclusive, so 0 and 1 each come with even chance.
			return Range(0,1) > 0;
		}

		//returns a random angle
		public static float AngleRad()
		{
			// These int literals pick the float overload through the float argument.
			return Range(0, 2*Mathf.PI);
		}
	
		public static float AngleDeg()
		{
			return Range(0f, 360f);
		}
	
		//returns a vector2 pointing in a random direction of a circle
		public static Vector2 UnitCircle()
		{
			float angle = Range(0, 2*Mathf.PI);
		
			return new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
		}
	
		//returns a vector3 pointing in a random direction of a sphere
		public static Vector3 UnitSphere()
		{
			//azimuthal angle
			float angleP = Range(0, 2.0f) * Mathf.PI;
			//cosine of the polar angle
			float angleA = Range(-1.0f, 1.0f);
		
			float x = Mathf.Sqrt(1-angleA*angleA) * Mathf.Cos(angleP);
			float y = Mathf.Sqrt(1-angleA*angleA) * Mathf.Sin(angleP);
			float z = angleA;
		
			return new Vector3(x,y,z);
		}

	}
	#endregion
	
	#region TK2D
	
	//utilities for working with tk2d stuff
	//ATM, only implemented the function needed for the character animator
	public class TK2DUtils
	{
		//compute the uv pixel from this point
		public static Vector2? GetUV(Vector3 point, tk2dSprite tk2s)
		{
			//if the resulting com is outside of the uv range,
			//return a null vector, otherwise calculate the point
			
			tk2dSpriteDefinition sp = tk2s.GetCurrentSpriteDef();

			//remember, this is in gameobject local space, I think it's easier this way :P
			Vector3 localPoint = tk2s.gameObject.transform.InverseTransformPoint(point);
			
			Vector2 minUnTrimmedBounds;
			minUnTrimmedBounds.x = sp.untrimmedBoundsData[1].x * tk2s.scale.x;
			minUnTrimmedBounds.y = sp.untrimmedBoundsData[1].y * tk2s.scale.y;
			
			Vector2 minBounds;
			minBounds.x = sp.boundsData[1].x * tk2s.scale.x;
			minBounds.y = sp.boundsData[1].y * tk2s.scale.y;
			
			//find the relative point
			float relPtX = (localPoint.x + 0.5f * minUnTrimmedBounds.x ) / minBounds.x;
			float relPtY = (localPoint.y + 0.5f * minUnTrimmedBounds.y ) / minBounds.y;	
			
			//check if the relative point is inside the 0-1 range
			if ((relPtX >= 0) && (relPtY >= 0) && (relPtX <= 1) && (relPtY <= 1))
			{	
				// Corners 0 and 3 span the whole uv rectangle of the sprite.
				Vector2 uvrange = sp.uvs[3] - sp.uvs[0];
				
				Vector2 uv;

				if( sp.flipped != tk2dSpriteDefinition.FlipMode.Tk2d ) 
				{
					uv.x = uvrange.x*relPtX + sp.uvs[0].x;
					uv.y = uvrange.y*relPtY + sp.uvs[0].y;
				}
				else
				{
					// Sprites packed with tk2d flipping are stored rotated, so x and y progress
					// swap.
					uv.x = uvrange.x*relPtY + sp.uvs[0].x;
					uv.y = uvrange.y*relPtX + sp.uvs[0].y;
				}
				
				return uv;
			}
			
			Vector2? uvnull = null;
			
			return uvnull;
		}
	}
	
	#endregion
}
