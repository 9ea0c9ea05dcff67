/*
 * Simulates a wheel with a downward raycast and pushes suspension and tyre forces into the nearest
 * Rigidbody among the parents. Awake creates a helper transform beside this one that marks the top
 * of suspension travel and carries the steering rotation, and Start finds the Rigidbody and clears
 * slip state. Each FixedUpdate runs UpdateSuspension, CalculateSlips and UpdateWheel, then
 * CalculateForcesFromSlips and the force push only while grounded. Because of that order,
 * UpdateWheel's friction torque uses the suspension force from the previous grounded step.
 * RRWheelFrictionCurve turns slip into a friction factor for both directions.
 */
using UnityEngine;

/// <summary>
/// Used to work around Unity WheelColliders. Modeled after Nadeo's WheelCollider def and Unity's
/// </summary>
public class RRWheelCollider : MonoBehaviour 
{
	/// <summary>
	/// The radius.
	/// </summary>
	public float radius = 0.5f;
	
	/// <summary>
	/// The mass.
	/// </summary>
	public float mass = 20f;
	/// <summary>
	/// Added to the solid-disc inertia mass * radius * radius / 2 in UpdateWheel; with the defaults
	/// that disc term is 20 * 0.25 / 2 = 2.5.
	/// </summary>
	public float additionalInertia = 0f;
	
	/// <summary>
	/// The suspension distance.
	/// </summary>
	public float suspensionDistance = 0.1f;
	/// <summary>
	/// Awake copies this and damper into m_suspensionSpring, and the forces read that copy, so
	/// later edits here change nothing.
	/// </summary>
	public float spring = 20000f;
	public float damper = 2000f;
	
	/// <summary>
	/// The forward friction.
	/// </summary>
	public RRWheelFrictionCurve forwardFriction;
	
	/// <summary>
	/// The sideways friction.
	/// </summary>
	public RRWheelFrictionCurve sidewaysFriction;
	
	/// <summary>
	/// Center of wheel relative to the parent transform.
	/// </summary>
	public Vector3 center {
		get { return m_center; }
		set {
			m_center = value;
			// Needs the helper from Awake; resetting m_prevPosition keeps this jump of the helper
			// from reading as wheel speed in CalculateSlips.
			m_dummyWheel.localPosition = transform.localPosition + m_center;
			m_prevPosition = m_dummyWheel.position;
		}
	}
	
	public float suspensionCompression {
		get { return m_suspensionCompression; }
	}
	
	public RRJointSpring suspensionSpring {
		get { return m_suspensionSpring; }
		set { m_suspensionSpring = value; }
	}
	
	/// <summary>
	/// The motor torque.
	/// </summary>
	public float motorTorque {
		get { return m_wheelMotorTorque; }
		set { m_wheelMotorTorque = value; }
	}
	
	/// <summary>
	/// The brake torque.
	/// </summary>
	public float brakeTorque {
		get { return m_wheelBrakeTorque; }
		set { m_wheelBrakeTorque = value; }
	}
	
	/// <summary>
	/// The steer angle.
	/// </summary>
	public float steerAngle {
		get { return m_wheelSteerAngle; }
		set { m_wheelSteerAngle = value; }
	}
	
	/// <summary>
	/// Whether this wheel is grounded.
	/// </summary>
	public bool isGrounded {
		get { return m_isGrounded; }
	}
	
	/// <summary>
	/// The RPM.
	/// </summary>
	public float rpm {
		// Converts rad/s to revolutions per minute: 2π rad/s gives 60.
		get { return m_wheelAngularVelocity / (2 * Mathf.PI) * 60; }
	}

	/// <summary>
	/// A dummy Transform representing the wheel. This is used to align the collider's Transform correctly.
	/// </summary>
	private Transform m_dummyWheel;
	/// <summary>
	/// The parent rigidbody.
	/// </summary>
	private Rigidbody m_rigidbody;
	private SphereCollider m_collider;
	private float sidewaysSpeed;
	private float m_forwardSlip;
	private float m_sidewaysSlip;
	private float m_tanOfSidewaysSlip;
	private float m_actualTanOfSidewaysSlip;
	private float m_actualForwardSlip;
	private Vector3 m_totalForce;
	private Vector3 m_center;
	private Vector3 m_prevPosition;
	private bool m_isGrounded = false;
	private float m_wheelMotorTorque;
	private float m_wheelBrakeTorque;
	private float m_wheelSteerAngle;
	private float m_wheelAngularVelocity;
	private float m_wheelRotationAngle;
	private RaycastHit m_raycastHit;
	private float m_suspensionCompression = 0;
	private float m_suspensionCompressionPrev;
	private RRJointSpring m_suspensionSpring;
	private Color GizmoColor;
	private float m_suspension_force;
	public bool disableForce = false;
	
	public void Awake () 
	{
		// dummy Transform to make calculations easier
		m_dummyWheel = new GameObject("RRWheel").transform;
		m_dummyWheel.transform.parent = transform.parent;
		
		center = Vector3.zero;
		m_suspensionCompression = 0;
		
		// initialise suspension
		m_suspensionSpring = new RRJointSpring();
		m_suspensionSpring.spring = spring;
		m_suspensionSpring.damper = damper;
		m_suspensionSpring.targetPosition = 0;


	}
	public void setToRest() {
		m_wheelAngularVelocity = 0;

	}

	public void resetPreviousPosition() {

		// *snap* the sidewaysSlip twards 0, to avoid weird physic behaviours 
		m_forwardSlip = 0;
		m_sidewaysSlip = 0;

		m_tanOfSidewaysSlip = 0;
		m_actualTanOfSidewaysSlip = 0;
		m_actualForwardSlip = 0;
		// Making the previous position current gives zero speed on the next CalculateSlips, so any
		// move made before this call does not show up as speed.
		m_prevPosition = m_dummyWheel.position;
		m_wheelAngularVelocity = 0;
	}

	public void Start()
	{
		// get rigidbody
		for (var current = transform.parent; current != null; current = current.parent)
		{
			if (current.gameObject.rigidbody != null)
			{
				m_rigidbody = current.gameObject.rigidbody;
				break;
			}
		}
		if (m_rigidbody == null)
		{
			Debug.LogError("WheelColliderSource: Unable to find associated Rigidbody.");
		}
		
		resetPreviousPosition();
	}

	public void enableNormalState() {
		disableForce = false;
	}

	public void FixedUpdate()
	{

		// The raycast sets grounded state and compression first, slips use the spin from before
		// UpdateWheel changes it, and forces use the slips just computed.
		UpdateSuspension();
		
		CalculateSlips();
		
		UpdateWheel();
		
		if (m_isGrounded)
		{
				CalculateForcesFromSlips();
				m_rigidbody.AddForceAtPosition(m_totalForce, transform.position);
		}
	}
	
	public void OnDrawGizmosSelected()
	{
		Gizmos.color = GizmoColor;
		
		if (transform == null || m_dummyWheel == null)
			return;
		
		// Runs from one radius below the wheel to the current top of travel; the colour is set in
		// UpdateSuspension: green grounded, red past full travel, blue airborne.
		Gizmos.DrawLine(transform.position - m_dummyWheel.up * radius, transform.position + m_dummyWheel.up * (suspensionDistance - m_suspensionCompression));
		
		Vector3 prevPos = transform.TransformPoint(radius * new Vector3(0, Mathf.Sin(0), Mathf.Cos(0)));
		Vector3 nextPos;
		for (int i = 1; i <= 20; i++)
		{
			nextPos = transform.TransformPoint(radius * new Vector3(0, Mathf.Sin(((float)i / 20) * Mathf.PI * 2), Mathf.Cos(((float)i / 20) * Mathf.PI * 2)));
			Gizmos.DrawLine(prevPos, nextPos);
			prevPos = nextPos;
		}
		
		Gizmos.color = Color.white;
	}
	
	public bool GetGroundHit(out RRWheelHit wheelHit)
	{
		wheelHit = new RRWheelHit();
		if (m_isGrounded)
		{
			wheelHit.collider = m_raycastHit.collider;
			wheelHit.point = m_raycastHit.point;
			wheelHit.normal = m_raycastHit.normal;
			
			wheelHit.forwardDir = m_dummyWheel.forward;
			wheelHit.sidewaysDir = m_dummyWheel.right;
			
			wheelHit.force = m_totalForce;
			
			wheelHit.forwardSlip = m_forwardSlip;
			wheelHit.sidewaysSlip = m_sidewaysSlip;
			wheelHit.debugSidewaysSlip = m_actualTanOfSidewaysSlip;
			wheelHit.debugForwardSlip = m_actualForwardSlip;
		}
		return m_isGrounded;
	}
	
	private void UpdateSuspension()
	{
		// Ray starts at the helper and reaches radius plus travel, 0.6 units with the defaults.
		var isRaycastHit = Physics.Raycast(new Ray(m_dummyWheel.position, -m_dummyWheel.up), out m_raycastHit, radius + suspensionDistance);
		if (isRaycastHit)
		{
			if (!m_isGrounded)
			{
				// On landing the previous position is reset, so the landing step's CalculateSlips
				// measures zero speed.
				m_prevPosition = m_dummyWheel.position;
			}
			
			GizmoColor = Color.green;
			
			m_isGrounded = true;
			m_suspensionCompressionPrev = m_suspensionCompression;
			// Example: radius 0.5, travel 0.1 and a hit 0.45 away give 0.15, which is past travel,
			// so the gizmo turns red.
			m_suspensionCompression = (suspensionDistance + radius) - (m_raycastHit.point - m_dummyWheel.position).magnitude;
			if (m_suspensionCompression > suspensionDistance)
			{
				GizmoColor = Color.red;
			}
		}
		else
		{
			m_suspensionCompression = 0;
			GizmoColor = Color.blue;
			m_isGrounded = false;
		}
	}
	
	/// <summary>
	/// Steers the helper and lowers this transform below it by travel minus compression, 0.1 when
	/// fully extended with the defaults, then integrates spin from friction, motor and brake
	/// torque.
	/// </summary>
	private void UpdateWheel()
	{		
		// wheel steer and dummy rotation = same
		m_dummyWheel.localEulerAngles = new Vector3(0, m_wheelSteerAngle, 0);
		// rotation
		m_wheelRotationAngle += m_wheelAngularVelocity * UnityEngine.Time.deltaTime;
		
		// update wheel transform
		transform.localPosition = m_dummyWheel.localPosition - (Vector3.up * (suspensionDistance - m_suspensionCompression));

		float frictionTorque = 0;
		if (m_isGrounded)
		{
			// Friction torque opposes forward slip and scales with the suspension force from the
			// last grounded CalculateForcesFromSlips, which runs after this method.
			frictionTorque = -Mathf.Sign(m_forwardSlip) * forwardFriction.Evaluate(m_forwardSlip) * m_suspension_force * radius;
		}
		float totalTorque = frictionTorque + m_wheelMotorTorque;
		float angAccel = totalTorque/(mass * radius * radius/2 + additionalInertia);
		
		
		m_wheelAngularVelocity += angAccel * UnityEngine.Time.deltaTime;
		
		// Braking runs after motor and friction torque. When the velocities before and after
		// braking differ in sign, the wheel stops at zero rather than reversing.
		if (Mathf.Abs(m_wheelAngularVelocity) > 0.0001f && m_wheelBrakeTorque > 0)
		{
			float brakeTorque = -Mathf.Sign(m_wheelAngularVelocity) * m_wheelBrakeTorque;
			float angBrake = brakeTorque/(mass * radius * radius/2 + additionalInertia);
			float wheelAngularVelocityAfterBraking = m_wheelAngularVelocity + angBrake * UnityEngine.Time.deltaTime;
			// Example: inertia 2.5, step 0.02 s and 100 brake torque take 1 rad/s to 0.2; from 0.5
			// it would reach -0.3, so it is set to 0.
			if (Mathf.Sign(wheelAngularVelocityAfterBraking) != Mathf.Sign(m_wheelAngularVelocity))
			{
				m_wheelAngularVelocity = 0;
			}
			else
			{
				m_wheelAngularVelocity = wheelAngularVelocityAfterBraking;
			}
		}
	}
	
	private void CalculateSlips() 
	{
		
		Vector3 wheelSpeed = (m_dummyWheel.position - m_prevPosition)/UnityEngine.Time.deltaTime;
		m_prevPosition = m_dummyWheel.position;
		
		Vector3 forwardDir = m_dummyWheel.forward;
		Vector3 sidewaysDir = m_dummyWheel.right;
		
		Vector3 forwardSpeed = Vector3.Dot(wheelSpeed, forwardDir) * forwardDir;
		Vector3 sidewaysSpeed = Vector3.Dot(wheelSpeed, sidewaysDir) * sidewaysDir;
		
		m_forwardSlip = 0;
		
		float forwardSpeedMag = Mathf.Sign(Vector3.Dot(forwardDir, forwardSpeed)) * forwardSpeed.magnitude;
		this.sidewaysSpeed = Mathf.Sign(Vector3.Dot(sidewaysDir, sidewaysSpeed)) * sidewaysSpeed.magnitude;
		
		m_actualForwardSlip = (forwardSpeedMag - radius * m_wheelAngularVelocity) / Mathf.Abs(forwardSpeedMag);
		
		float forwardRelaxationLength = 0.103f;
		// Since m_forwardSlip was zeroed above, no slip carries over: it is (rω − v)·dt/0.103,
		// e.g. rω 10, v 9, dt 0.02 gives about 0.19.
		float fSlipVelocity = (radius * m_wheelAngularVelocity - forwardSpeedMag) - (Mathf.Abs(forwardSpeedMag) * m_forwardSlip);
		fSlipVelocity /= forwardRelaxationLength;
		m_forwardSlip += fSlipVelocity * Time.deltaTime;
		
		float sidewaysRelaxationLength = 0.303f;
		// The sideways tangent carries over between steps and settles toward sideways speed over
		// |forward speed|, at a rate set by 0.303; m_sidewaysSlip is its angle in degrees.
		float sSlipVelocity = (this.sidewaysSpeed - (Mathf.Abs(forwardSpeedMag) * m_tanOfSidewaysSlip));
		sSlipVelocity /= sidewaysRelaxationLength;
		m_tanOfSidewaysSlip += sSlipVelocity * Time.deltaTime;
		m_sidewaysSlip = Mathf.Atan(m_tanOfSidewaysSlip) * Mathf.Rad2Deg;
	
		m_actualTanOfSidewaysSlip = Mathf.Atan2(this.sidewaysSpeed, Mathf.Abs(forwardSpeedMag)) * Mathf.Rad2Deg;

	}
	private bool shouldSlipForceBeAdded() {
		// Mathf.Sign returns 1 for zero, so only slip and sideways speed of opposite signs are
		// rejected, with zero counting as positive.
		if(Mathf.Sign(m_sidewaysSlip) > 0 && Mathf.Sign(sidewaysSpeed) < 0) {
			return false;
		}
		if(Mathf.Sign(m_sidewaysSlip) < 0 && Mathf.Sign(sidewaysSpeed) > 0) {
			return false;
		}
		return true;
	}
	private void CalculateForcesFromSlips()
	{

		// Example: compression 0.05 with spring 20000 gives 1000; moving 0.01 in 0.02 s with
		// damper 2000 adds 1000.
		float springForce = (m_suspensionCompression - suspensionDistance * m_suspensionSpring.targetPosition) * m_suspensionSpring.spring;
		float damperForce = ((m_suspensionCompression - m_suspensionCompressionPrev) / UnityEngine.Time.deltaTime) * m_suspensionSpring.damper;
		m_suspension_force = springForce + damperForce;

		
		m_totalForce = m_dummyWheel.up * m_suspension_force;

		// Only the suspension push is dropped here; m_suspension_force still scales both friction
		// terms below.
		if(disableForce && m_suspensionCompression > suspensionDistance) {
			m_totalForce = m_dummyWheel.up * 0;
		}
		
		m_totalForce += m_dummyWheel.forward * Mathf.Sign(m_forwardSlip) * (forwardFriction.Evaluate(m_forwardSlip) * m_suspension_force);
		
		if(shouldSlipForceBeAdded()) {
			// Pushes against the slip sign at a tenth of the curve value times the suspension
			// force.
			m_totalForce -= m_dummyWheel.right * Mathf.Sign(m_sidewaysSlip) * sidewaysFriction.Evaluate(m_sidewaysSlip) * m_suspension_force * 0.1f;
		}
	}
}

/// <summary>
/// FrictionCurve taken from Unity's WheelCollider
/// </summary>
[System.Serializable]
public class RRWheelFrictionCurve
{
	public float extremumSlip = 0.3f;
	public float extremumValue = 1f;
	public float asymptoteSlip = 0.6f;
	public float asymptoteValue = 0.875f;
	public float multiplier = 2;
	
	/// <summary>
	/// Piecewise linear in |slip|, then times multiplier: the defaults give 1 at 0.15, 1.875 at
	/// 0.45 and 1.75 from 0.6 on, and negative slip gives the same value.
	/// </summary>
	public float Evaluate(float slip)
	{
		float absSlip = Mathf.Abs(slip);
		if (absSlip <= extremumSlip)
		{
			return Mathf.Lerp(0, extremumValue, absSlip / extremumSlip) * multiplier;
		}
		else if (absSlip < asymptoteSlip)
		{
			return (((asymptoteValue - extremumValue) / (asymptoteSlip - extremumSlip)) * (absSlip - extremumSlip) + extremumValue) * multiplier;
		}
		else
		{
			return asymptoteValue * multiplier;
		}
	}
}
