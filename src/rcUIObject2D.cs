/*
 * Base for UI objects the manager draws. Initialise must run first: it caches the transform, sets
 * the type and finds the manager, and enabling registers only with a manager already found. The
 * manager calls UpdateRenderData each pass; it folds ancestor alpha and depth into the values that
 * gate and order drawing. Properties with empty setters act as read-only.
 */
using UnityEngine;

public class rcUIObject2D : MonoBehaviour, System.IComparable
{
	public enum eType
	{
		TYPE_SPRITE,
		TYPE_TEXT
	}

	[SerializeField]int	m_RenderDepth = 0;
	private float	m_InternalRenderDepth;
	public bool		m_UsePixelCoordinates;
	public eScreenOrigin	m_ScreenOrigin;
	public Color	m_Color = Color.white;
	public bool		m_ParentAffectsAlpha = true;
	private float	m_RenderAlpha = 1.0f;
	private bool	m_Active = false;

	private eType				m_Type;
	private Transform			m_Transform;
	private Material			m_Material;
	private Mesh				m_Mesh;
	private bool				m_MeshIsValid;
	private rcUIManager			m_UIManager;

	public int RenderDepth
	{
		get { return m_RenderDepth; }
		// Limiting depth to ±100 keeps a child's contribution under 1 after the division by 110 in
		// UpdateRenderData. A parent's depth step therefore outweighs any child depth.
		set { m_RenderDepth = Mathf.Clamp(value,-100,100); }
	}

	public float InternalRenderDepth
	{
		get { return m_InternalRenderDepth; }
		set { }
	}
	
	public float RenderAlpha
	{
		get { return m_RenderAlpha; }
		set { }
	}

	public bool Active
	{
		get { return m_Active; }
		set { }
	}

	public eType Type
	{
		get { return m_Type; }
		set { }
	}

	public Transform Parent
	{
		get { return m_Transform.parent; }
		set { }
	}

	public Vector3 Position 
	{ 
		get { return m_Transform.position; }
		set { m_Transform.position = value; }
	}

	public Vector3 LocalPosition 
	{ 
		get { return m_Transform.localPosition; }
		set { m_Transform.localPosition = value; }
	}

	public Vector3 LocalScale
	{
		get { return m_Transform.localScale; }
		set { m_Transform.localScale = value; }
	}
	
	public Vector3 LossyScale
	{
		get { return m_Transform.lossyScale; }
		set { }
	}

	public Vector3 LocalEulerRotation 
	{ 
		get { return m_Transform.localRotation.eulerAngles; }
		set { m_Transform.localRotation = Quaternion.Euler(value); }
	}

	public Quaternion LocalQuatRotation 
	{ 
		get { return m_Transform.localRotation; }
		set { m_Transform.localRotation = value; }
	}

	public Vector3 EulerRotation 
	{ 
		get { return m_Transform.rotation.eulerAngles; }
		set { m_Transform.rotation = Quaternion.Euler(value); }
	}
	
	public Quaternion QuatRotation 
	{ 
		get { return m_Transform.rotation; }
		set { m_Transform.rotation = value; }
	}

	public Matrix4x4 WorldMatrix 
	{ 
		get { return m_Transform.localToWorldMatrix; }
		set { }
	}

	public Material Material
	{
		get { return m_Material;}
		set { m_Material = value;}
	}

	public Mesh Mesh
	{
		get { return m_Mesh;}
		set { m_Mesh = value;}
	}

	public bool MeshIsValid
	{
		get { return m_MeshIsValid;}
		set { m_MeshIsValid = value;}
	}
	
	public void Initialise( rcUIObject2D.eType zObjectType )
	{
		m_Type = zObjectType;
		m_Transform = transform;
		GameObject x = GameObject.Find("UIManager");
		// Looks up a scene object named UIManager and logs an error when none with the component
		// exists.
		if (x)
		    m_UIManager = x.GetComponent("rcUIManager") as rcUIManager;
		if (m_UIManager == null)
		{
			rcLogger.LogError("Please create a UIManager gameobject with the rcUIManager component!", rcLogger.LogFilters.all);
		}
	}

	public int CompareTo(object obj)
	{
		if (obj is rcUIObject2D)
		{
			rcUIObject2D comCon = (rcUIObject2D)obj;
			// Compares the other object to this one, so sorting gives descending internal depth.
			return comCon.m_InternalRenderDepth.CompareTo(m_InternalRenderDepth);
		}
		throw new System.ArgumentException("object is not a rcUIObject2D");
	}

	private void OnEnable()
	{
		// Registers only when Initialise has already found the manager.
		if (m_UIManager != null)
			m_UIManager.AddObject(this);
	}

	private void OnDisable()
	{
		if (m_UIManager != null)
			m_UIManager.RemoveObject(this);
	}

	public virtual bool IsObjectValid()
	{
		// An object is drawn only when it has a mesh flagged valid and a material.
		bool result = (Mesh != null) && 
				(MeshIsValid == true) && 
				(Material != null);
		return result;
	}
	
	private void SwitchOff()
	{
		enabled = false;
	}

	private void SwitchOn()
	{
		enabled = true;
	}
	
	public void UpdateRenderData()
	{
		float r = m_Color.a;
		float id = (float)m_RenderDepth;

		Transform iter = m_Transform.parent;

		// Walks every ancestor, skipping those without this component. Each UI ancestor multiplies
		// in its alpha, and its depth becomes the leading term: a child at 50 under a parent at 3
		// gives 50/110 + 3, about 3.45.
		while (iter != null)
		{
			rcUIObject2D next = iter.GetComponent<rcUIObject2D>();
			if (next != null)
			{
				r *= next.m_Color.a;
				id /= 110.0f;
				id += next.RenderDepth;
			}

			iter = iter.parent;
		}

		// With parent alpha on, a 0.5 child under a 0.5 parent renders at 0.25. A result of zero
		// marks the object inactive, and the manager skips it.
		m_RenderAlpha = (m_ParentAffectsAlpha) ? (r) : (m_Color.a);
		m_InternalRenderDepth = id;
		m_Active = (m_RenderAlpha > 0.0f);
	}
}
