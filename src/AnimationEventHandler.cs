/*
 * Relays animation events to code: each parameterless method can be called by name from an
 * animation event on this object, and it invokes its matching public delegate, doing nothing while
 * no handler is subscribed.
 */
using System;
using UnityEngine;


public class AnimationEventHandler : MonoBehaviour
{

	public Action onStartMeleeAttack = null;
	public Action onFinishMeleeAttack = null;
	public Action onFinishReload = null;
	public Action onFarmerDeath = null;
	public Action onDuckStep = null;
	public Action onFarmerStep = null;

	void StartMeleeAttack()
	{
		onStartMeleeAttack?.Invoke();
	}

	void FinishMeleeAttack()
	{
		onFinishMeleeAttack?.Invoke();
	}

	void FinishReloading()
	{
		onFinishReload?.Invoke();
	}

	void FarmerDeath()
    {
		onFarmerDeath?.Invoke();
	}

	void DuckStep()
	{
		onDuckStep?.Invoke();
	}

	void FarmerStep()
	{
		onFarmerStep?.Invoke();
	}
}
