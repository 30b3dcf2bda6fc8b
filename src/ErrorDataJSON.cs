/*
 * Holds a server error in the JSON shape the client parses: a nested error with a type string,
 * description, uri and optional extra data. The enum mirrors the type strings. generalErrorType
 * parses the type by enum name and writes it back by name. CreateConnectionError builds a
 * NETWORK_ERROR locally for failures that have no server reply.
 */
using System;
using UnityEngine;

[Serializable]
public class ErrorDataJSON
{
	public enum ErrorType
	{
		UNRESOLVABLE_ERROR,
		UNKNOWN_ERROR,
		NO_ERROR_JSON_SENT_BY_SERVER,
		TASK_CANCELED,
		PUBLISHING_CORRUTPED_DATA,
		BAD_INPUT_PARAMS,
		BAD_RESPONSE_DATA,
		JSON_PARSING_EXCEPTION,
		JSON_ERROR_PARSING_EXCEPTION,
		NETWORK_ERROR,
		FACEBOOK_PLUGIN_ERROR,
		FACEBOOK_OAUTH_ERROR,
		FACEBOOK_PERMISSION_DENIED_ERROR,
		UNEXPECTED_SERVER_ERROR,
		INTERNAL_SERVER_ERROR,
		NOT_IMPLEMENTED,
		RESOURCE_NOT_FOUND,
		URI_NOT_FOUND,
		UNAUTHORIZED,
		AUTH_FAILED,
		AUTH_FAILED_TO_MANY_ATTEMPTS,
		INVALID_PARAMETERS,
		MISSING_PARAMETERS,
		ME_VALUE_REQUIRED,
		FORBIDDEN,
		PROFANITY_CHECK,
		INVALID_GRANT_TYPE,
		USER_EXISTS,
		VALIDATION_ERROR,
		NEW_FB_AND_USERNAME_EMPTY,
		UPLOAD_ERROR,
		DOWNLOAD_ERROR,
		WRONG_APP_VERSION,
		SERVICE_UNAVAILABLE,
		SERVICE_READ_ONLY,
		GATEWAY_TIMEOUT,
		INVALID_PROMO_CODE,
		PROMO_CODE_NOT_FOUND,
		BLOCKED_USER,
		IAP_VALIDATION_ERROR,
		_ERRORTYPE_COUNT,
		RESET_REQUIRED,
		MAINTENANCE_MODE,
		UPDATE_REQUIRED,
		BATTLE_ONLINE,
		RESOURCE_LOCKED,
		BAD_GATEWAY
	}

	[Serializable]
	public class Error
	{
		[Serializable]
		public class Data
		{
			public int hours;

			public string lockit = string.Empty;

			public string reason = string.Empty;
		}

		public ErrorType generalErrorType
		{
			get
			{
				// Enum.Parse is case-sensitive and throws ArgumentException for a type string that
				// names no enum value, including an empty one.
				return (ErrorType)Enum.Parse(typeof(ErrorType), type);
			}
			set
			{
				type = value.ToString();
			}
		}

		public string description = string.Empty;

		public string type = string.Empty;

		public string uri = string.Empty;

		public Data data;
	}

	public Error error;

	public string GetErrorInfo()
	{
		// Requires error to be set. The extra data is serialized with JsonUtility.
		return string.Concat("[SERVER ERROR] Type: ", error.type, " || description: ", error.description, " || uri: ", error.uri, " || data:", JsonUtility.ToJson(error.data));
	}

	public ErrorType GetGeneralType()
	{
		return error.generalErrorType;
	}

	/// <summary>
	/// Used for connection failures: the type is NETWORK_ERROR and the description is the given
	/// message.
	/// </summary>
	public static ErrorDataJSON CreateConnectionError(string message)
	{
		ErrorDataJSON errorDataJSON = new ErrorDataJSON();
		errorDataJSON.error = new Error();
		errorDataJSON.error.generalErrorType = ErrorType.NETWORK_ERROR;
		errorDataJSON.error.type = "NETWORK_ERROR";
		errorDataJSON.error.description = message;
		return errorDataJSON;
	}
}
