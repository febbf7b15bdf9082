/*
 * Cycles a light's colour through a gradient and sweeps it between random pan and tilt angles.
 * Start picks a first target and centres the current angles between the limits. Each Update moves
 * the gradient position on, pushes the colour to the light and to the housing's emission, then
 * interpolates the joints toward the target. A static object logs a warning and disables the
 * component.
 */
using UnityEngine;

public class DiscoLight : MonoBehaviour
{
	[Header("Settings - Color")]
	public bool randomizeStart;
	public Gradient gradient;
	
    [Tooltip("Speed multiplier, by default it takes 10 seconds to go through the gradient")]
    public float colorChangeSpeed = 1;
	
	[Range(0, 1)]
	public float currentValue;
	
	[Header("Settings - Rotation")]
	public float rotSpeed;
	public Vector2 minAngle;
	public Vector2 maxAngle;

	[Header("Links")]
	public Light spotlight;
	public Renderer housingRenderer;
	public Transform jointForYRot;
	public Transform jointForXRot;
	
	private int emissionColorId;
	private Vector2 lastRot;
	private Vector2 currentRot;
	private Vector2 targetRot;
	private float t;
	private float distanceModifier;
	
	private void Start()
	{
		emissionColorId = Shader.PropertyToID("_EmissionColor");
		targetRot = new Vector2(Random.Range(minAngle.x, maxAngle.x), Random.Range(minAngle.y, maxAngle.y));
		currentRot = new Vector2((minAngle.x + maxAngle.x) / 2, (minAngle.y + maxAngle.y) / 2);
		lastRot = currentRot;
		if (randomizeStart)
		{
			currentValue = Random.value;
		}
		if (gameObject.isStatic)
		{
			Debug.LogWarning(transform.name + " isStatic!");
			enabled = false;
		}
	}
	
	private void Update()
	{
		UpdateColor();
		UpdateRotation();
	}
	
	private void UpdateColor()
	{
		// At speed 1, currentValue gains 0.1 per second, so one pass through the gradient takes 10
		// seconds; a value past 1 wraps by subtracting 1.
		currentValue += Time.deltaTime * colorChangeSpeed / 10.0f;
		if (currentValue > 1.0f)
		{
			currentValue--;
		}
		
		var color = gradient.Evaluate(currentValue);
		spotlight.color = color;
		housingRenderer.material.SetColor(emissionColorId, color);
	}
	
	private void UpdateRotation()
	{
        if (rotSpeed <= 0)
        {
            return;
        }
		
        t += Time.deltaTime;

        float modifiedT;
        // On the first cycle distanceModifier is still 0, so the plain t * rotSpeed branch is
        // used.
        if (distanceModifier > 0.01f)
        {
            // Dividing by the distance to the target slows long sweeps: with rotSpeed 1 and a
            // 20-degree distance, modifiedT is only 0.05 when t reaches 1.
            modifiedT = t * rotSpeed / distanceModifier;
        }
        else
        {
            modifiedT = t * rotSpeed;
        }

        currentRot = Vector2.Lerp(lastRot, targetRot, modifiedT);
        // Once a second the reached angle becomes the new start, and a fresh random target and its
        // distance are chosen.
        if (t >= 1)
        {
            t = 0;
            targetRot = new Vector2(Random.Range(minAngle.x, maxAngle.x), Random.Range(minAngle.y, maxAngle.y));
            lastRot = currentRot;
            distanceModifier = Vector2.Distance(lastRot, targetRot);
        }

        // Tilt and pan go on separate joints, each getting a single-axis rotation.
        jointForXRot.localRotation = Quaternion.Euler(currentRot.x, 0, 0);
        jointForYRot.localRotation = Quaternion.Euler(0, currentRot.y, 0);
	}
}
