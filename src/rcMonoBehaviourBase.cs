/*
 * Unity calls each private engine hook, and each hook only forwards to its protected virtual
 * counterpart. Subclasses override those counterparts instead of declaring the hooks. The default
 * counterparts do nothing.
 */
using System;
using UnityEngine;

public class rcMonoBehaviourBase : MonoBehaviour
{
	#region Engine Hooks

	private void Awake()
	{
		AwakeVirtual();
	}

	private void Start()
	{
		StartVirtual();
	}

	private void Update()
	{
		UpdateVirtual();
	}

	private void LateUpdate()
	{
		LateUpdateVirtual();
	}

	private void FixedUpdate()
	{
		FixedUpdateVirtual();
	}

	#endregion

	#region Protected Interface

	protected virtual void AwakeVirtual()
	{
	}

	protected virtual void StartVirtual()
	{
	}

	protected virtual void UpdateVirtual()
	{
	}

	protected virtual void LateUpdateVirtual()
	{
	}

	protected virtual void FixedUpdateVirtual()
	{
	}

	#endregion
}
