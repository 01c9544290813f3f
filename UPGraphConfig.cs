/*
 * version goes into every UPGraphCall form as its "version" field.
 */
using UnityEngine;
using System.Security.Cryptography;

public class UPGraphConfig {
	
    public static string version = "1.0";

    public static string HASH_SALT_PHRASE = "<hash-salt-placeholder>"; 

}
