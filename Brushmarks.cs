/*
 * Keeps a fixed ring of mark points and turns linked pairs of them into a quad strip mesh. Callers
 * pass each new point together with the index returned for the previous one, or -1 to start a new
 * strip. AddSkidMark works out the point's left and right edges across the direction of travel.
 * UpdateMesh rebuilds meshDuplicate's mesh from every slot whose predecessor is still held. Start
 * must run before AddSkidMark, because Start allocates the ring.
 */
using UnityEngine;

public class Brushmarks : MonoBehaviour {

    /// <summary>
    /// Total number of marks ever added; slots are reused at numMarks % maxMarks.
    /// </summary>
    int numMarks = 0;

    public MarkSection[] skidmarks = null;

    public int maxMarks = 1;
    public float markWidth = 0.225f;

    public MeshFilter meshDuplicate;

    void Start()
    {
        skidmarks = new MarkSection[maxMarks];
        for (int i = 0; i < maxMarks; i++)
            skidmarks[i] = new MarkSection();
    }

    /// <summary>
    /// Returns the mark's running index, to be passed as lastIndex on the next call. For example,
    /// with maxMarks 4 and numMarks 5, the mark is written to slot 1.
    /// </summary>
    public int AddSkidMark(Vector3 pos, Vector3 normal, float intensity, int lastIndex)
    {
        // Every mark is stored with intensity 1, whatever the argument, so vertex alpha is always
        // 1.
        intensity = 1f;

        int currentIndex = numMarks;
        MarkSection curMark = skidmarks[currentIndex % maxMarks];
        curMark.pos = pos;
        curMark.normal = normal;
        curMark.intensity = intensity;
        curMark.lastIndex = lastIndex;

        if (curMark.lastIndex != -1)
        {
            MarkSection lastMark = skidmarks[curMark.lastIndex % maxMarks];
            Vector3 dir = curMark.pos - lastMark.pos;
            // The cross product of the travel direction and the surface normal gives the sideways
            // axis; each edge sits half of markWidth to either side.
            Vector3 xDir = Vector3.Cross(dir, normal).normalized;
            curMark.posl = curMark.pos + xDir * markWidth * 0.5f;
            curMark.posr = curMark.pos - xDir * markWidth * 0.5f;

            // The first point of a strip had no direction when it was added, so its edges are set
            // here from this segment.
            if (lastMark.lastIndex == -1)
            {
                lastMark.posl = lastMark.pos + xDir * markWidth * 0.5f;
                lastMark.posr = lastMark.pos - xDir * markWidth * 0.5f;
            }
        }

        numMarks++;
        return currentIndex;

    }

	public void UpdateMesh (	)
	
	{
        int num = 0;
        // This counting pass sizes the arrays, so it must use the same test as the filling pass
        // below. A predecessor counts only if its index is above numMarks - maxMarks; for example,
        // numMarks 10 and maxMarks 4 need lastIndex 7 or more.
        for (int i = 0; i < numMarks && i < maxMarks; i++)
        {
            if (skidmarks[i].lastIndex != -1)
                if (skidmarks[i].lastIndex > numMarks - maxMarks)
                    num++;
        }

        Vector3[] vertices = new Vector3[num * 4];
        Vector3[] normals = new Vector3[num * 4];
        Color[] colors = new Color[num * 4];
        Vector2[] uvs = new Vector2[num * 4];
        int[] triangles = new int[num * 6];

        num = 0;
        for (int i = 0; i < numMarks && i < maxMarks; i++)
        {
            if (skidmarks[i].lastIndex != -1)
            {
                if (skidmarks[i].lastIndex > numMarks - maxMarks)
                {

                    MarkSection curMark = skidmarks[i];
                    MarkSection lastMark = skidmarks[curMark.lastIndex % maxMarks];

                    vertices[num * 4 + 0] = lastMark.posl;
                    vertices[num * 4 + 1] = lastMark.posr;
                    vertices[num * 4 + 2] = curMark.posl;
                    vertices[num * 4 + 3] = curMark.posr;

                    normals[num * 4 + 0] = lastMark.normal;
                    normals[num * 4 + 1] = lastMark.normal;
                    normals[num * 4 + 2] = curMark.normal;
                    normals[num * 4 + 3] = curMark.normal;

                    colors[num * 4 + 0] = new Color(1, 1, 1, lastMark.intensity);
                    colors[num * 4 + 1] = new Color(1, 1, 1, lastMark.intensity);
                    colors[num * 4 + 2] = new Color(1, 1, 1, curMark.intensity);
                    colors[num * 4 + 3] = new Color(1, 1, 1, curMark.intensity);

                    uvs[num * 4 + 0] = new Vector2(0, 0);
                    uvs[num * 4 + 1] = new Vector2(1, 0);
                    uvs[num * 4 + 2] = new Vector2(0, 0);
                    uvs[num * 4 + 3] = new Vector2(1, 0);

                    // Two triangles, (0,1,2) and (2,1,3), join the previous edge pair to the
                    // current one.
                    triangles[num * 6 + 0] = num * 4 + 0;
                    triangles[num * 6 + 1] = num * 4 + 1;
                    triangles[num * 6 + 2] = num * 4 + 2;

                    triangles[num * 6 + 3] = num * 4 + 2;
                    triangles[num * 6 + 4] = num * 4 + 1;
                    triangles[num * 6 + 5] = num * 4 + 3;

                    num++;
                }
            }
        }



        Mesh mesh;

        mesh = meshDuplicate.mesh;

        // Clearing first lets a smaller vertex array be assigned without old triangles pointing
        // past its end.
        mesh.Clear();
        mesh.vertices = vertices;
        mesh.normals = normals;
        mesh.triangles = triangles;
        mesh.colors = colors;
        mesh.uv = uvs;

    }

}
