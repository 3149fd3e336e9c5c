using System;
using UnityEngine;

/// <summary>
/// Debug helper: opens an e-mail to the report address with the player's profile dump as its body.
/// </summary>
public class UserReport : MonoBehaviour
{
	public string m_address = string.Empty;

	public void SendEmail()
	{
		string subject = "User report " + Constants.VersionString();
		Application.OpenURL(string.Format("mailto:{0}?subject={1}&body={2}", m_address, Uri.EscapeDataString(subject), Uri.EscapeDataString(PlayerData.DebugDump())));
	}
}
