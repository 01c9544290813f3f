using UnityEngine;

public class CarSmooth : MonoBehaviour
{
    public Transform target;
    public Transform targetSalto;
    public Transform character;
    public GameObject sombra;
    public string objCollider = "pista";

    void Update()
    {
        Vector3 rot;

        // Any value other than "pista" means off the track, so it trails targetSalto instead of
        // target.
        if (objCollider != "pista")
        {
            rot = new Vector3(targetSalto.position.x, targetSalto.position.y + 1, targetSalto.position.z);

            // Eases toward a point one unit above the target; factor 10 * deltaTime, e.g. 0.16 at
            // 60 fps, covers 16% of the gap per frame.
            transform.position = Vector3.Lerp(transform.position, rot, 10 * Time.deltaTime);
        }
        else
        {
            rot = new Vector3(target.position.x, target.position.y + 1, target.position.z);

            transform.position = Vector3.Lerp(transform.position, rot, 10 * Time.deltaTime);
        }

        character.transform.rotation = Quaternion.Lerp(character.transform.rotation, target.rotation, 5 * Time.deltaTime); 
         
        int layerMask = 1 << 8; // Mascara p solo colision con objetos del layer 8
               
        RaycastHit hit;
        // Casts from localPosition in world space, so this matches the world position only when
        // the object has no parent. Direction follows the object's own down axis; only layer 8 is
        // hit. With no hit the shadow stays where it was.
        if (Physics.Raycast(transform.localPosition, transform.TransformDirection(Vector3.down), out hit, Mathf.Infinity, layerMask))
        {
            sombra.gameObject.transform.position = hit.point;

            // Lifted 0.05 units above the hit point so the shadow does not sink into the track
            // surface.
            Vector3 sombraPos = new Vector3(sombra.gameObject.transform.position.x, sombra.gameObject.transform.position.y + 0.05f, sombra.gameObject.transform.position.z);

            sombra.gameObject.transform.position = sombraPos;

            sombra.gameObject.transform.rotation = Quaternion.FromToRotation(transform.TransformDirection(Vector3.up), hit.normal);
        }
    }

}
