using System;
using UnityEngine;

/// <summary>
/// Small helpers shared by the whole game, used as a namespace: positions here, and nested classes
/// for time, files, receipts and colours. Server calls, crypto, popups and sprites have their own
/// pieces (Usefull.Request.cs, Usefull.Crypto.cs, Usefull.ShortCalls.cs, Usefull.Sprite.cs).
/// </summary>
public static partial class Usefull
{
	#region Positions
	public static void SetLocalPosition(Transform transform, Vector3 position)
	{
		transform.localPosition = position;
	}

	/// <summary>
	/// A 2D position keeps the object's z, which orders the sprites.
	/// </summary>
	public static void SetLocalPosition(Transform transform, Vector2 position)
	{
		transform.localPosition = new Vector3(position.x, position.y, transform.localPosition.z);
	}

	public static void SetLocalPosition(GameObject gameObject, Vector3 position)
	{
		SetLocalPosition(gameObject.transform, position);
	}

	public static void SetLocalPosition(GameObject gameObject, Vector2 position)
	{
		SetLocalPosition(gameObject.transform, position);
	}

	public static void SetLocalPosition(GameObject gameObject, float x, float y)
	{
		SetLocalPosition(gameObject.transform, new Vector2(x, y));
	}

	public static void SetWorldPosition(Transform transform, Vector3 position)
	{
		transform.position = position;
	}

	public static void SetWorldPosition(GameObject gameObject, Vector3 position)
	{
		gameObject.transform.position = position;
	}

	public static void MoveLocalPosition(GameObject gameObject, Vector3 offset)
	{
		gameObject.transform.localPosition += offset;
	}

	public static void MoveLocalPosition(GameObject gameObject, float x, float y)
	{
		MoveLocalPosition(gameObject, new Vector3(x, y, 0f));
	}
	#endregion

	/// <summary>
	/// Unix ("nix") timestamps are whole seconds since 1970-01-01 UTC.
	/// </summary>
	public static class Time
	{
		private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		public static long GetNixTimestampFromUTCTime(DateTime utcTime)
		{
			return (long)Math.Floor((utcTime - UnixEpoch).TotalSeconds);
		}

		public static DateTime GetUTCTimeFromNixTimestamp(long timestamp)
		{
			return UnixEpoch.AddSeconds(timestamp);
		}

		/// <summary>
		/// Minutes and seconds for the timers, e.g. 125.7 gives "2:05"; below zero shows "0:00".
		/// </summary>
		public static string GetTimeToShowFromSeconds(float seconds)
		{
			int wholeSeconds = Mathf.Max(0, Mathf.FloorToInt(seconds));
			return string.Format("{0}:{1:00}", wholeSeconds / 60, wholeSeconds % 60);
		}
	}

	public static class Directory
	{
		public static void CreateDirectory(string path)
		{
			System.IO.Directory.CreateDirectory(path);
		}
	}

	public static class File
	{
		/// <summary>
		/// Returns the file's text, decrypted with the default key when encrypted is set. Text that
		/// does not decrypt gives null.
		/// </summary>
		public static string ReadStringFromFile(string fileName, bool encrypted)
		{
			string text = System.IO.File.ReadAllText(fileName);

			if (!encrypted)
			{
				return text;
			}

			string decrypted;
			return Crypto.TryDecryptFromBase64String(text, Crypto.ECryptoKey.DEFAULT_KEY, out decrypted) ? decrypted : null;
		}
	}

	/// <summary>
	/// Local check of a store receipt: the bundle id (package name) it was bought for must be this
	/// application's own.
	/// </summary>
	public static class Receipt
	{
		public enum RECEIPT_BID_STATUS
		{
			BID_VALID,
			BID_NOT_VALID
		}

		public static RECEIPT_BID_STATUS IsReceiptBIDValid(string receiptBID)
		{
			if (string.IsNullOrEmpty(receiptBID) || receiptBID != Application.identifier)
			{
				return RECEIPT_BID_STATUS.BID_NOT_VALID;
			}

			return RECEIPT_BID_STATUS.BID_VALID;
		}
	}

	public static class Color
	{
		/// <summary>
		/// Adds to the colour's HSV value (its brightest channel), keeping hue, saturation and alpha;
		/// the value stays within 0..1.
		/// </summary>
		public static UnityEngine.Color SetHSV_AddValue(UnityEngine.Color color, float valueToAdd)
		{
			float value = Mathf.Max(color.r, Mathf.Max(color.g, color.b));
			float newValue = Mathf.Clamp01(value + valueToAdd);

			if (value <= 0f)
			{
				return new UnityEngine.Color(newValue, newValue, newValue, color.a);
			}

			float scale = newValue / value;
			return new UnityEngine.Color(color.r * scale, color.g * scale, color.b * scale, color.a);
		}
	}

	/// <summary>
	/// Network helpers; DataManager imports it, and nothing in it is called yet.
	/// </summary>
	public static class Network
	{
	}
}
