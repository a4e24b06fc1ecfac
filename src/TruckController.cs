/*
 * Drives one truck: MoveForward sets a target and Update slides it there at speed 2, or 4 with the
 * oil flag. Explosion and GarageReached play sounds and park the truck at (1000,1000,1000), and
 * Explosion first keeps the particle parent in place so its effects play where the truck was.
 */
using UnityEngine;

public class TruckController : MonoBehaviour
{
	[HideInInspector]
	public int color;

	[HideInInspector]
	public bool exploded;

	[HideInInspector]
	public ParticleSystem[] truckParticles;

	private Transform truckParticlesParent;

	private Renderer[] meshes;

	private bool moving;

	private Vector3 newPosition;

	public Color realColor;

	private float defaultSpeed;

	private float currentSpeed;

	private SwiftShadow shadow;

	private Animator animator;

	private bool isOil;

	private void Awake()
	{
		animator = GetComponent<Animator>();
		meshes = GetComponentsInChildren<Renderer>();
		shadow = GetComponent<SwiftShadow>();
		// Requires a child named "Particles"; without it the next line throws.
		truckParticlesParent = transform.Find("Particles");
		truckParticles = truckParticlesParent.GetComponentsInChildren<ParticleSystem>();
		defaultSpeed = 2f;
	}

	private void Update()
	{
		if (moving)
		{
			currentSpeed = defaultSpeed;
			if (isOil)
			{
				currentSpeed *= 2f;
			}
			transform.position = Vector3.MoveTowards(transform.position, newPosition, Time.deltaTime * currentSpeed);
			// The stop trigger is set on every frame within 0.5 units, before the truck arrives.
			if (Vector3.Distance(transform.position, newPosition) < 0.5f)
			{
				animator.SetTrigger("stop");
			}
			// MoveTowards lands exactly on the target once a step covers the remaining distance,
			// so this equality check ends the movement.
			if (transform.position == newPosition)
			{
				moving = false;
			}
		}
	}

	public void MoveForward(Vector3 targetPosition, bool tmpIsOil = false)
	{
		moving = true;
		isOil = tmpIsOil;
		animator.SetTrigger("start");
		newPosition = targetPosition;
	}

	public void Explosion(int indexPitchExplosion)
	{
		Vector3 position = truckParticlesParent.position;
		transform.position = new Vector3(1000f, 1000f, 1000f);
		truckParticlesParent.position = position;
		MasterAudio.FireCustomEvent("truckDisappearGame");
		for (int i = 0; i < truckParticles.Length; i++)
		{
			truckParticles[i].Play();
		}
		// Pitch rises by 0.2 per index, e.g. index 3 gives 1.6.
		MasterAudio.ChangeVariationPitch("truckDisappearGame", true, "truckDisappearGame", indexPitchExplosion * 0.2f + 1f);
	}

	public void GarageReached()
	{
		// Color 1 picks the positive sound; any other value plays the negative one.
		if (color == 1)
		{
			MasterAudio.FireCustomEvent("truckInGaragePositive");
		}
		else
		{
			MasterAudio.FireCustomEvent("truckInGarageNegative");
		}
		transform.position = new Vector3(1000f, 1000f, 1000f);
	}

	public void Show()
	{
		gameObject.SetActive(true);
		for (int i = 0; i < truckParticles.Length; i++)
		{
			truckParticles[i].Play();
		}
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	private void OnAnimatorMove()
	{
	}
}
