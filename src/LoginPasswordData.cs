using System;
using UnityEngine;

/// <summary>
/// Sign-in body of the init request. Empty values ask the server for a new account, whose name
/// and password come back in InitData.
/// </summary>
[Serializable]
public class LoginPasswordData
{
	public string userId = string.Empty;

	public string email = string.Empty;

	public string password = string.Empty;

	public static string GetLoginPasswordDataJSON(string userId, string email, string password)
	{
		return JsonUtility.ToJson(new LoginPasswordData() { userId = userId, email = email, password = password });
	}
}
