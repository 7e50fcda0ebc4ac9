/*
 * Draws a jagged, noise-displaced bolt from this object to a target as particles, as a
 * camera-independent ribbon mesh, or both. Each frame Update fades the mesh alpha, advances the
 * spark window in UpdateSparking, then builds the `positions` array that both the particles and
 * UpdateMesh read. The spark window is the index range m_firstIdx to m_lastIdx and decides which
 * points are lit. Start must run before Update, because it allocates `positions` and creates the
 * mesh object.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class LightningBoltShuriken: MonoBehaviour 
{
	public enum LightningMode
	{
		Mesh,
		Particles,
		Both
	}
	
	public enum LightningShape
	{
		FullWidth,
		ConeOut,
		ConeIn,
		Bulge,
		Pinch,
	}
	
	public enum SparkType
	{
		Constant,
		TowardsTarget,
		FromTarget,
		PingPong
	}
	
	public LightningMode m_lightningMode;
	public LightningShape m_lightningShape = LightningShape.ConeOut;
	public Transform target;
	public bool isOn = true;
	public int zigs = 100;
	public float speed = 1.0f;
	public float scale = 1.0f;
	public float width = 0.15f;
	public Light startLight,endLight;
	
	public float m_meshFadeinOutSpeed = 1.0f;
	public float m_sparkDuration = 1.0f;
	public SparkType m_sparkType;
	float m_pingPong = 1.0f;
	float m_sparkTimer;
	
	public float m_minTimeBetweenSparks = 0.5f;
	public float m_maxRandomTimeBetweenSparks = 1.0f;
	float m_timeToNextSpark;
	
	float m_alpha;
	
	int m_firstIdx;
	int m_lastIdx;
	
	Perlin noise;
	float oneOverZigs;
	
	ParticleSystem.Particle[] particles;
	Vector3[] positions;
	
	public GameObject meshObjPrefab;
	GameObject meshObj;
	
	void Start() {
		noise = new Perlin();
		// Points are spaced by this fraction along the bolt, so with zigs = 100 the last point
		// sits at 0.99 of the way to the target rather than on it.
		oneOverZigs = 1.0f / zigs;
		
		positions = new Vector3[zigs];
		
		// The prefab instance gets an empty Mesh if its MeshFilter has none, so UpdateMesh always
		// has a mesh to clear and refill.
		if (meshObjPrefab)
		{
			meshObj = rcObjectMgr.SafeInstantiate(meshObjPrefab,Vector3.zero,Quaternion.identity) as GameObject;
			if ( meshObj.GetComponent<MeshFilter>() ) if ( meshObj.GetComponent<MeshFilter>().mesh == null ) meshObj.GetComponent<MeshFilter>().mesh = new Mesh();
		}
	}
	
	void OnDisable()
	{
		if (meshObj) meshObj.renderer.enabled = false;
	}
	
	void Update () {
		if (target == null)
			return;
		
		// Once the bolt is switched off and fully faded, the mesh is rebuilt once at zero alpha
		// and hidden, and all particle and noise work is skipped.
		if (isOn == false && m_alpha == 0.0f)
		{
			if (meshObj)
			{
				UpdateMesh();
				meshObj.renderer.enabled = false;
			}
			return;
		}
		
		bool useParticles = m_lightningMode == LightningMode.Particles || m_lightningMode == LightningMode.Both;
		int particleCount = 0;
		
		if (useParticles)
		{	
		    particleCount = particleSystem.particleCount;
		    // Emission tops the system back up to `zigs` particles, which replaces any particles
		    // that expired since the last frame.
		    if (particleCount < zigs) {
		        particleSystem.Emit(zigs - particleCount);
		    }
			particles = new ParticleSystem.Particle[zigs];
			particleCount = particleSystem.GetParticles(particles);
		}
		
		if (meshObj)
			meshObj.renderer.enabled = true;
		
		// Alpha moves toward 1 while on and toward 0 while off, at m_meshFadeinOutSpeed per
		// second; a speed of 1 gives a one-second fade.
		m_alpha += Time.deltaTime * m_meshFadeinOutSpeed * (isOn ? 1 : -1);
		m_alpha = Mathf.Clamp01(m_alpha);
		
        UpdateSparking();
       
        // Each axis samples the noise at a different time scale, so the X, Y and Z offsets change
        // independently.
        float timex = Time.time * speed * 0.1365143f;	
        float timey = Time.time * speed * 1.21688f;	
        float timez = Time.time * speed * 2.5564f;
        for (int i = 0; i < positions.Length; i++)
		{
            Vector3 position = Vector3.Lerp(transform.position, target.position, oneOverZigs * i);
            Vector3 offset = new Vector3(noise.Noise(timex + position.x, timex + position.y, timex + position.z),
				                         noise.Noise(timey + position.x, timey + position.y, timey + position.z),
                                         noise.Noise(timez + position.x, timez + position.y, timez + position.z));
            
			float shapeValue = 0.0f;
			float t = i * oneOverZigs;
			// The shape scales the noise along the bolt: ConeOut is 1 at the source and 0.01 at
			// the last point when zigs is 100; Bulge is sin squared, peaking at 1 midway; Pinch is
			// 1 at both ends and 0.1 midway.
			switch (m_lightningShape)
			{
			case LightningShape.FullWidth:	shapeValue = 1.0f; break;
			case LightningShape.ConeIn:		shapeValue = t; break;
			case LightningShape.ConeOut:	shapeValue = 1.0f - t; break;
			case LightningShape.Bulge:		shapeValue = Mathf.Sin(t * Mathf.PI); shapeValue *= shapeValue; break;
			case LightningShape.Pinch:		shapeValue = 1.0f - Mathf.Sin(t * Mathf.PI) * 0.9f; break;
			}
			
			position += offset * scale * shapeValue;
						
			positions[i] = position;

			if (useParticles && i < particleCount)
			{
				particles[i].position = position;
				// Only points strictly inside the spark window stay visible with lifetime 1, and
				// the rest are given zero lifetime.
				if (i > m_firstIdx && i < m_lastIdx)
					particles[i].lifetime = 1.0f;
				else
					particles[i].lifetime = 0.0f;
			}
		}
		
		if (useParticles)
			particleSystem.SetParticles(particles, particleCount);
		
		if (particles != null && particleCount >= 2) {
			if (startLight)
				startLight.transform.position = particles[0].position;
			if (endLight)
				endLight.transform.position = particles[particleCount-1].position;
		}

		if (m_lightningMode == LightningMode.Mesh || m_lightningMode == LightningMode.Both)
		{
			// While a wait between sparks is counting down, the mesh is not rebuilt, so it keeps
			// the last spark's shape.
			if (m_timeToNextSpark <= 0.0f)
				UpdateMesh();
		}
	}
	
	void CreateMesh()
	{
	}
	
	void UpdateMesh()
	{
		if (!meshObj)
			return;

		Mesh mesh = meshObj.GetComponent<MeshFilter>().mesh;
        
		mesh.Clear();
		
		// Only the points in the spark window become mesh vertices.
		int numPositions = m_lastIdx - m_firstIdx;
		
        // Make 2 verts for each position:
        //   up and down to give the impression of some width to the bolt.
        Vector3[] vertices = new Vector3[numPositions * 2];
        Vector2[] uv = new Vector2[numPositions * 2];
		Color[] colors = new Color[numPositions * 2];
		
        // Need 2 triangles for each segment of the bolt.
		int[] triangles = new int[numPositions * 6];
		
		for (int i = m_firstIdx; i < m_lastIdx; i++)
		{
			int idx = i - m_firstIdx;
			// The two vertices are offset along world X by `width` in each direction, whatever way
			// the bolt points.
			vertices[idx*2]   = positions[i] + Vector3.right * -1.0f * width;
            vertices[idx*2+1] = positions[i] + Vector3.right * 1.0f * width;
			
            // U alternates between 0 and 1 with the point index, so the texture repeats once for
            // every two points.
            uv[idx*2]   = new Vector2(i%2,0);
            uv[idx*2+1] = new Vector2(i%2,1);
			
			colors[idx*2]   = new Color(1,1,1, m_alpha);
            colors[idx*2+1] = new Color(1,1,1, m_alpha);
		}
		
        // Each gap between neighbouring points becomes a quad of two triangles sharing the edge
        // between vertices i*2+1 and i*2+2.
        for (int i = 0; i < numPositions - 1; i++)
		{
			int idx = i * 6;
            triangles[idx]   = i*2;
            triangles[idx+1] = i*2+1;
            triangles[idx+2] = i*2+2;

            triangles[idx+3] = i*2+2;
            triangles[idx+4] = i*2+1;
            triangles[idx+5] = i*2+3;
		}
	
        mesh.vertices = vertices;
        mesh.triangles = triangles;
        mesh.colors = colors;
        mesh.uv = uv;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        mesh.Optimize();
	}
	
	void SparkFinished()
	{
		// The wait is the minimum gap plus a random extra of up to m_maxRandomTimeBetweenSparks
		// seconds.
		m_timeToNextSpark = m_minTimeBetweenSparks + Random.Range(0.0f, m_maxRandomTimeBetweenSparks);
	}
	
	void UpdateSparking()
	{
		if (m_timeToNextSpark > 0.0f)
		{
			m_timeToNextSpark -= Time.deltaTime;
		}
		else
		{
			switch (m_sparkType)
			{
			case SparkType.Constant:
				m_firstIdx = 0;
				m_lastIdx = zigs;
				break;
			case SparkType.TowardsTarget:
	            // TowardsTarget runs the timer from 0 up to the duration, and FromTarget runs it
	            // from the duration down to 0. PingPong reverses direction at each end, and every
	            // end of a sweep starts a wait.
	            m_sparkTimer += Time.deltaTime;
				if (m_sparkTimer > m_sparkDuration)
				{
					m_sparkTimer = 0.0f;
					SparkFinished();
				}
				break;
			case SparkType.FromTarget:
	            m_sparkTimer -= Time.deltaTime;
				if (m_sparkTimer < 0.0f)
				{
					m_sparkTimer = m_sparkDuration;
					SparkFinished();
				}
				break;
			case SparkType.PingPong:
	            m_sparkTimer += Time.deltaTime * m_pingPong;
				if (m_sparkTimer > m_sparkDuration)
				{
					m_pingPong = -1.0f;
					SparkFinished();
				}
				if (m_sparkTimer < 0.0f)
				{
					m_pingPong = 1.0f;
					SparkFinished();
				}
				break;
			}
		}
		
		m_sparkTimer = Mathf.Clamp(m_sparkTimer, 0.0f, m_sparkDuration);
		
		float norm = m_sparkTimer / m_sparkDuration;
		
		// For a duration of 1 and 100 positions, a timer of 0.25 gives onT 0.5 and offT 0,
		// lighting indices 0 to 50. A timer of 0.75 gives onT 1 and offT 0.5, lighting 50 to 100.
		// So the lit span grows from one end during the first half and is drawn in from the same
		// end during the second half.
		float onT = Mathf.Clamp01(norm / 0.5f);
		float offT = Mathf.Clamp01((norm - 0.5f) / 0.5f);

        if (m_sparkType != SparkType.Constant)
		{
			m_firstIdx = (int)(offT * positions.Length);
			m_lastIdx = (int)(onT * positions.Length);
		}
	}
}
