/*
 * Holds spring settings whose setters clamp input: Spring and Damper to at least zero,
 * TargetPosition into 0 to 1, so 1.4 stores 1.
 */
using UnityEngine;

public struct JointSpringSource
{
	private float m_spring;
    private float m_damper;
    private float m_targetPosition;
    public float Spring
    {
		get { return m_spring; }
        set { m_spring = Mathf.Max(0, value); }
    }
    public float Damper
    {
		get { return m_damper; }
        set { m_damper = Mathf.Max(0, value); }
    }
    public float TargetPosition
    {
		get { return m_targetPosition; }
        set { m_targetPosition = Mathf.Clamp01(value); }
    }
}
