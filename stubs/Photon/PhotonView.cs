// Stand-in for the Photon PUN client: PhotonView (remote procedure calls by view id), PunRPC, PhotonTargets.
using System;
using UnityEngine;

/// <summary>Marks a method that RPC may call.</summary>
[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public enum PhotonTargets
{
	/// <summary>Here at once, and on the others.</summary>
	All,
	/// <summary>Only on the others.</summary>
	Others
}

/// <summary>
/// Names a GameObject across devices by viewID (as the scene sets it). RPC calls a [PunRPC] method of that
/// name on the behaviours of the GameObject with the same viewID on the other devices of the room.
/// </summary>
public class PhotonView : MonoBehaviour
{
	public int viewID;

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		if (!PhotonNetwork.inRoom)
		{
			Debug.Log("PhotonView.RPC " + methodName + " dropped: not in a room");
			return;
		}
		// One encoding for both sides, so the local call gets the same values as the remote ones.
		var args = PhotonNetwork.EncodeArgs(parameters);
		PhotonNetwork.SendRpc(viewID, methodName, args);
		if (target == PhotonTargets.All)
		{
			PhotonNetwork.InvokeRpc(this, methodName, args);
		}
	}
}
