/*
 * Two plain data structs: a string key-value pair and a three-part user identifier.
 */
using UnityEngine;

public struct Node
{
    public string Key;
    public string Value;
}

public struct UserUniqueKey
{
    public string uuid;
    public long key;
    public ulong service_key;
}
