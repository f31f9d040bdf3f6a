/*
 * Keeps a die hidden at its start position, spinning in place each frame, until Release shows it,
 * turns on physics and throws it with a random tilt, torque and force. ResetDie puts it back in
 * that hidden spinning state with new spin rates. Start must run before Release or ResetDie,
 * because it caches the transform and start position. A collision moves the parent DieManager from
 * Flying to Rolling, and CalcSideUp reads the result from whichever child sits highest.
 */
using UnityEngine;

public class DiePhysics : MonoBehaviour {
	private DieManager dieMgr;
	private GameObject shakerObject;
	private ShakerMover shaker;
	private bool launched = false;
    public float ForceXRotate;
    public float ForceYRotate;
    public float ForceZRotate;
    private float rndRotateX, rndRotateY, rndRotateZ;
	public float launchForce = 500;
	public float rotateXRange = 800;
	public float rotateYRange = 800;
	public float rotateZRange = 800;
	public float launchRotateRange = 30;
	private float rotateX, rotateY, rotateZ;
	private AudioSource HitAudio;
	public AudioClip HitSound;
	private Transform myTransform;
	private Vector3 startPos;
	private GUIManager guiManager;

	void Start () {
		myTransform = transform;
		startPos = myTransform.position;
		dieMgr = myTransform.parent.GetComponent<DieManager>();

		// setup hit audio source
		HitAudio = gameObject.AddComponent<AudioSource>();
		HitAudio.clip = HitSound;
		HitAudio.loop = false;

		ResetDie();
	}

    void Update() {
		// The GUI manager and shaker are looked up by name each frame until found; while
		// guiManager is null, hits make no sound.
		if (guiManager == null) {
			GameObject go = GameObject.Find("GUIManager");
			if (go != null) {
				guiManager = go.GetComponent<GUIManager>();
			}
		}
		if (shaker == null) {
			shakerObject = GameObject.Find("shaker");
			if (shakerObject != null) {
				shaker = shakerObject.GetComponent<ShakerMover>();
			}
		}
        // The spin rates from ResetDie are scaled by deltaTime, so the idle spin keeps the same
        // speed at any frame rate.
        if (!launched) {
			transform.Rotate(rndRotateX * Time.deltaTime, rndRotateY * Time.deltaTime, rndRotateZ * Time.deltaTime);
        }
    }

	public void Release(Vector3 fromPos, Vector3 direction) {
        if (!launched) {
			myTransform.position = fromPos;
            GetComponent<Renderer>().enabled = true;
            GetComponent<Collider>().enabled = true;
            launched = true;
            GetComponent<Rigidbody>().isKinematic = false;
			rotateX = Random.Range(-launchRotateRange, launchRotateRange);
			rotateY = Random.Range(-launchRotateRange, launchRotateRange);
			rotateZ = Random.Range(-launchRotateRange, launchRotateRange);
			myTransform.Rotate(rotateX, rotateY, rotateZ);
			// A second random triple is drawn, so the launch torque is independent of the tilt
			// just applied.
			rotateX = Random.Range(-launchRotateRange, launchRotateRange);
			rotateY = Random.Range(-launchRotateRange, launchRotateRange);
			rotateZ = Random.Range(-launchRotateRange, launchRotateRange);
			GetComponent<Rigidbody>().AddTorque(rotateX, rotateY, rotateZ);
			// In the ShakeTipRolling state the throw is 1.5 times stronger, so the default 500
			// becomes 750.
			float force = AppManager.AppState == AppManager.AppStates.ShakeTipRolling ? launchForce * 1.5f : launchForce;
			GetComponent<Rigidbody>().AddForce(direction * force);
        }
    }

    public void ResetDie() {
		myTransform.position = startPos;
        GetComponent<Rigidbody>().isKinematic = true;
        GetComponent<Renderer>().enabled = false;
        GetComponent<Collider>().enabled = false;
        launched = false;
        rndRotateX = (Random.Range(-rotateXRange, rotateXRange));
        rndRotateY = (Random.Range(-rotateYRange, rotateYRange));
        rndRotateZ = (Random.Range(-rotateZRange, rotateZRange));
        // Example: a draw of -3 becomes -300, and with ForceXRotate at 50 it becomes -350. The
        // force is added away from zero, so a draw of exactly 0 turns positive.
        rndRotateX *= 100;
        rndRotateY *= 100;
        rndRotateZ *= 100;
        if (rndRotateX < 0)
            rndRotateX += -ForceXRotate;
        else
            rndRotateX += ForceXRotate;
        if (rndRotateY < 0)
            rndRotateY += -ForceYRotate;
        else
            rndRotateY += ForceYRotate;
        if (rndRotateZ < 0)
            rndRotateZ += -ForceZRotate;
        else
            rndRotateZ += ForceZRotate;
	}

	void OnCollisionEnter (Collision other) {
        // Only Flying becomes Rolling, so later bounces leave any other state alone.
        if (dieMgr.dieState == DieManager.DieState.Flying) {
            dieMgr.dieState = DieManager.DieState.Rolling;
        }
		if (guiManager != null && AppManager.ShakeSoundOn) {
			HitAudio.Play();
		}
	}

	public void Clicked() {
		if(!shaker.CanShake)
			dieMgr.ToggleLock();
	}

	public int CalcSideUp() {
		// On equal heights the first child wins. If no child is above -5, topSide stays empty and
		// the method returns 0.
		float highestSide = -5;
		int ret = 0;
		string topSide = string.Empty;
		foreach(Transform side in transform) {
			if(side.position.y > highestSide) {
				topSide = side.name;
				highestSide = side.position.y;
			}
		}
		switch(topSide) {
			case "Heads":
			ret = 1;
			break;

			case "Tails":
			ret = 0;
			break;
			
			// Numeric child names give their own value. int.TryParse sets sideValue to 0 when
			// parsing fails, so an unreadable name returns 0, the same as Tails.
			default:
			int sideValue = -1;
			int.TryParse(topSide, out sideValue);
			if(sideValue != -1) {
				ret = sideValue;
			}
			break;
		}
		return ret;
	}
}
