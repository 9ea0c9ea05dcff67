/*
 * Spring settings whose setters keep spring and damper at zero or above and targetPosition within
 * 0 to 1, so setting 1.4 stores 1.
 */
using UnityEngine;

public struct RRJointSpring
{
	private float m_spring;
	private float m_damper;
	private float m_targetPosition;
	public float spring
	{
		get
		{
			return this.m_spring;
		}
		set
		{
			this.m_spring = Mathf.Max(0f, value);
		}
	}
	public float damper
	{
		get
		{
			return this.m_damper;
		}
		set
		{
			this.m_damper = Mathf.Max(0f, value);
		}
	}
	public float targetPosition
	{
		get
		{
			return this.m_targetPosition;
		}
		set
		{
			this.m_targetPosition = Mathf.Clamp01(value);
		}
	}
}
