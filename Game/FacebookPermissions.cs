/*
 * Declares an empty MonoBehaviour and a method attribute, usable several times per method, that
 * holds read and publish permission lists.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;

public class FacebookCoroutiner : MonoBehaviour
{
	public FacebookCoroutiner()
	{
	}
}

[AttributeUsage(System.AttributeTargets.Method, AllowMultiple=true)]
public class FacebookPermissions : System.Attribute
{
	public string[] requiredReadPermissions;
	public string[] requiredPublishPermissions;
	
	public FacebookPermissions()
	{
		// Both lists start empty, so they are never null after construction.
		this.requiredReadPermissions = new string[0];
		this.requiredPublishPermissions = new string[0];
	}
}
