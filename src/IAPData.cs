/*
 * Receives a purchase validation reply: a validity flag and a status string.
 */
using System;

[Serializable]
public class IAPData
{
	public bool valid;

	public string status = string.Empty;
}
