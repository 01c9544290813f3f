// Stand-in for the iTween tweening library: MoveTo (used as a timer), AudioTo and ValueTo, each a
// linear tween component on the target that waits "delay", runs "time" seconds and then sends
// "onComplete" to the target.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour {
	string kind, onComplete, onUpdate;
	float delay, time, from, to, elapsed;
	bool started;
	AudioSource source;

	public static Hashtable Hash(params object[] args) {
		Hashtable h = new Hashtable(System.StringComparer.OrdinalIgnoreCase);
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move"); }
	public static void AudioTo(GameObject target, Hashtable args) { Launch(target, args, "audio"); }
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, "value"); }

	static void Launch(GameObject target, Hashtable args, string kind) {
		iTween t = target.AddComponent<iTween>();
		t.kind = kind;
		t.delay = Num(args, "delay");
		t.time = Num(args, "time");
		t.from = Num(args, "from");
		t.to = Num(args, kind == "audio" ? "volume" : "to");
		t.onComplete = args["oncomplete"] as string;
		t.onUpdate = args["onupdate"] as string;
	}

	static float Num(Hashtable args, string key) {
		return args.ContainsKey(key) ? System.Convert.ToSingle(args[key]) : 0f;
	}

	void Update() {
		elapsed += Time.deltaTime;
		if (elapsed < delay) return;
		if (!started) {
			started = true;
			// A newer audio or value tween on the object takes over from a running one.
			foreach (iTween o in gameObject.GetComponents<iTween>())
				if (o != this && o.started && o.kind == kind && kind != "move") { o.enabled = false; Destroy(o); }
			if (kind == "audio") {
				source = GetComponent<AudioSource>();
				if (source != null) from = source.volume;
			}
		}
		float p = time <= 0 ? 1f : Mathf.Clamp01((elapsed - delay) / time);
		float v = from + (to - from) * p;
		if (kind == "audio" && source != null) source.volume = v;
		if (kind == "value" && !string.IsNullOrEmpty(onUpdate)) SendMessage(onUpdate, v);
		if (p < 1f) return;
		enabled = false;
		if (!string.IsNullOrEmpty(onComplete)) SendMessage(onComplete);
		Destroy(this);
	}
}
