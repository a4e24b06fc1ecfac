/*
 * Sets the Release animator trigger each time the window is enabled.
 */
using UnityEngine;

public class TutorialWindowController : MonoBehaviour
{
	private Animator animator;

	private void Awake()
	{
		animator = GetComponent<Animator>();
	}

	private void OnEnable()
	{
		animator.SetTrigger("Release");
	}
}
