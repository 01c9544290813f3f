/// <summary>
/// On start, emits one particle per child of target, moves each particle to a child's position,
/// then destroys that child.
/// </summary>
[System.Serializable]
[UnityEngine.RequireComponent(typeof(UnityEngine.ParticleEmitter))]
public class PickupManager : UnityEngine.MonoBehaviour {

	public UnityEngine.Transform target;
	
	public virtual void  Start (){
		var e = particleEmitter;
		e.minEmission = target.transform.childCount;
		e.maxEmission = target.transform.childCount;
		e.ClearParticles();
		e.Emit();
		var ps = e.particles;
		for(var i=0; i < e.particleCount; i++) {
			if(target.transform.childCount <= 0)
				break;
			var t = target.transform.GetChild(i);
			ps[i].position = t.position;
			UnityEngine.Object.Destroy(t.gameObject);
		}
		// Assigning the edited array back is what applies the new positions.
		e.particles = ps;
	}

	public virtual void  Main (){}
}
