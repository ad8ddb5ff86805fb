/*
 * Animates one rating star. Appear plays the star animation and returns the clip length. FlyTo
 * stops the animator and tweens the full star to a target, returning the flight time. Reset stops
 * tweens, hides the full star and shrinks the star back to zero.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class StarView : MonoBehaviour
{
	public AnimationClip AppearingAnimation;

	public RectTransform fullStar;
	public RectTransform star;
	public Animator Animator;
	public float appearDuration = .5f;
	public float flyDuration = .5f;

	public float Appear(bool instant = false)
	{
		fullStar.gameObject.SetActive(false);
		Animator.enabled = true;
		if (instant)
			Animator.Play("Star", 0, 1);
		else
			Animator.Play("Star");
		// The full clip length is returned even when the play is instant.
		return AppearingAnimation.length;
	}

	public float FlyTo(RectTransform targetTransform, Action onComplete)
	{
		Animator.enabled = false;
		fullStar.gameObject.SetActive(true);
		star.localScale = Vector3.one;
		iTween.MoveTo(fullStar.gameObject, targetTransform.position, flyDuration, iTween.EaseType.easeInOutQuad, onComplete);
		return flyDuration;
	}

	public void Reset()
	{
		iTween.Stop(gameObject, true);
		Animator.enabled = false;
		fullStar.gameObject.SetActive(false);
		fullStar.localPosition = Vector3.zero;
		star.localPosition = Vector3.zero;
		star.localScale = Vector3.zero;
	}
}
