/*
 * Converts objects to and from XML with the framework XmlSerializer, optionally passing the text
 * through the project's Base64 encryption helpers. One serializer per type is built on first use
 * and kept in a static dictionary shared by all calls. The load paths log exceptions and return
 * the type's default value instead of throwing, and null or empty input also yields that default.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

public class XMLSerializer
{
	private static Dictionary<System.Type,XmlSerializer> _cachedSerializers = new Dictionary<System.Type, XmlSerializer>();
	private static XmlSerializer GetSerializer( System.Type type )
	{
		XmlSerializer serializer = null;
		if ( !_cachedSerializers.TryGetValue( type, out serializer ) )
		{
			serializer = new XmlSerializer( type );
			_cachedSerializers.Add( type, serializer );
		}

		return serializer;
	}

	public static byte[] SerializeToXML<T>( T objectToSerialize )
	{
		byte[] result = null;

		MemoryStream stream = new MemoryStream();
		SerializeToXML( objectToSerialize, stream );
		result = stream.ToArray();
		stream.Close();

		return result;
	}

	public static void SerializeToXML<T>( T objectToSerialize, Stream fileStream )
	{
		// To prevent adding xml namespaces
		XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
		ns.Add( string.Empty, string.Empty );

		// Truncates the destination before writing so earlier content is discarded; the stream
		// must support SetLength.
		fileStream.SetLength(0);
		fileStream.Flush();
		XmlSerializer serializer = GetSerializer( typeof(T) );
		TextWriter writer = new StreamWriter( fileStream );
		serializer.Serialize( writer, objectToSerialize, ns );
	}

	public static void SerializeToXML<T>( T objectToSerialize, string filename, Usefull.Crypto.ECryptoKey key )
	{
		// FileShare.None holds the file exclusively; emptying an existing file means shorter
		// output leaves no stale tail behind it.
		FileStream xmlFile = new FileStream( filename, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None );
		xmlFile.SetLength(0);
		xmlFile.Flush();
		// With a key, the XML is written to memory, read back as text, encrypted to Base64, and
		// that string is written to the file; without a key, the XML goes straight to the file.
		if ( key != Usefull.Crypto.ECryptoKey.NO_ENCRYPTION )
		{
			// Serialize to stream in order to get the string
			MemoryStream	stream = new MemoryStream();
			SerializeToXML<T>( objectToSerialize, stream );

			// Get the string from the stream
			stream.Seek( 0L, SeekOrigin.Begin );
			TextReader reader = new StreamReader( stream );
			string dataInString = reader.ReadToEnd();

			// Get encoded string
			dataInString = Usefull.Crypto.EncryptToBase64String( dataInString, key );
			reader.Close();

			// Write encoded data to file
			TextWriter writer = new StreamWriter( xmlFile );
			writer.Write( dataInString );
			writer.Close();
		}
		else
		{
			SerializeToXML<T>( objectToSerialize, xmlFile );
			xmlFile.Close();
		}
	}

	/// <summary>
	/// One try block covers decrypting and parsing, so malformed XML or a type mismatch yields
	/// default(T), which is null for reference types; a failed decryption also leaves default(T),
	/// without logging.
	/// </summary>
	private static T DeserializeFromTextReader<T>( TextReader reader, Usefull.Crypto.ECryptoKey key )
	{
		T _object = default(T);
		XmlSerializer serializer = GetSerializer(typeof(T));
		try
		{
			if ( key != Usefull.Crypto.ECryptoKey.NO_ENCRYPTION )
			{
				string dataInString = reader.ReadToEnd();
				string decodedString = string.Empty;
				if ( Usefull.Crypto.TryDecryptFromBase64String( dataInString, key, out decodedString ) )
				{
					StringReader stringReader = new StringReader( decodedString );
					_object = (T)serializer.Deserialize( stringReader );
					stringReader.Close();
				}
			}
			else
			{
				_object = (T)serializer.Deserialize( reader );
			}
		}
		catch( System.Exception e )
		{
			DebugUtils.Log( e );
		}

		return _object;
	}

	public static T DeserializeFromXMLTextAsset<T>( string textAssetName, Usefull.Crypto.ECryptoKey key )
	{
		// Resources.Load looks up the name without its extension under a Resources folder.
		TextAsset textAsset = Resources.Load( textAssetName, typeof(TextAsset) ) as TextAsset;
		if ( textAsset == null )
		{
			return default(T);
		}
		return DeserializeFromXMLTextAsset<T>( textAsset, key );
	}

	public static T DeserializeFromXMLTextAsset<T>( TextAsset textAsset, Usefull.Crypto.ECryptoKey key )
	{
		if ( textAsset == null )
		{
			return default(T);
		}
		return DeserializeFromXMLString<T>( textAsset.text, key );
	}

	public static T DeserializeFromXMLString<T>( string stringToDeserialize, Usefull.Crypto.ECryptoKey key )
	{
		if ( string.IsNullOrEmpty( stringToDeserialize ) )
		{
			return default(T);
		}

		StringReader reader = new StringReader( stringToDeserialize );
		T _object = DeserializeFromTextReader<T>( reader, key );
		reader.Close();

		return _object;
	}

	public static T DeserializeFromXMLByteArray<T>( byte[] byteArray, Usefull.Crypto.ECryptoKey key )
	{
		MemoryStream stream = new MemoryStream( byteArray );
		T t = DeserializeFromXMLStream<T>( stream, key );
		stream.Close();
		return t;
	}

	public static T DeserializeFromXMLStream<T>( Stream srcStream, Usefull.Crypto.ECryptoKey key, bool closeStream = false )
	{
		TextReader reader = new StreamReader( srcStream );
		if ( reader == null )
		{
			return default(T);
		}

		T _object = DeserializeFromTextReader<T>( reader, key );
		// By default the caller keeps ownership of the stream; closing the reader also closes the
		// stream beneath it.
		if ( closeStream )
		{
			reader.Close();
		}
		return _object;
	}

	public static T DeserializeFromXMLFile<T>( string filename, Usefull.Crypto.ECryptoKey key )
	{
		T _object = default(T);

		try
		{
			// A missing file makes File.Open throw, and the catch turns that into default(T).
			FileStream xmlFile = File.Open( filename, FileMode.Open );
			_object = DeserializeFromXMLStream<T>( xmlFile, key, true );
		}
		catch ( System.Exception e)
		{
			DebugUtils.Log( e );
		}
		return _object;
	}
}
