/*
 * One mark point: centre, normal, edge positions, intensity, and a predecessor index that defaults
 * to -1.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
[System.Serializable]
public class MarkBrushSection
{
    public Vector3 pos;
    public Vector3 normal;
    public Vector3 posl;
    public Vector3 posr;
    public float intensity;
    public int lastIndex = -1;
}
