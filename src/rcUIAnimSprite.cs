/*
 * Gives a sprite a growable array of UV rectangles with origins and a current index. Selecting a
 * box copies its values into the base sprite's UV and origin fields. UpdateCurrentBox writes edits
 * from those fields back into the selected box.
 */
using UnityEngine;

[ExecuteInEditMode]
public class rcUIAnimSprite : rcUISprite
{
	[System.Serializable]
	public class UVBox {
		public Vector2 m_UV1;
		public Vector2 m_UV2;
		public Vector2 m_Origin;
	}

	[HideInInspector][SerializeField] private int	m_NumBoxes;
	[HideInInspector][SerializeField] private int		m_CurrentBox;
	public UVBox[] m_Boxes = new UVBox[16];

	public int NumBoxes { get { return m_NumBoxes; } set { } }
	public int CurrentBox { 
		get { return m_CurrentBox; }
		set {
			if (value != m_CurrentBox) {
				m_CurrentBox = value;
				// Out-of-range indices select the nearest box, so 20 with three boxes selects box
				// 2. Setting the index already stored copies nothing.
				m_CurrentBox = Mathf.Clamp(value,0,m_NumBoxes-1);
				m_UV1 = m_Boxes[m_CurrentBox].m_UV1;
				m_UV2 = m_Boxes[m_CurrentBox].m_UV2;
				m_SpriteOrigin = m_Boxes[m_CurrentBox].m_Origin;
			}
		}
	}

	private new void Awake()
	{
        base.Awake();
        // Seeds one box that covers the whole texture, (0,0) to (1,1), so the count is never zero
        // after Awake.
        if (m_NumBoxes == 0)
        {
			UVBox b = new UVBox();
			b.m_UV1 = new Vector2(0.0f,0.0f);
			b.m_UV2 = new Vector2(1.0f,1.0f);
			b.m_Origin = new Vector2(0.0f,0.0f);
    		m_Boxes[0] = b;
    		m_NumBoxes = 1;
        }
	}

	public int AddBox(UVBox zBoxInfo)
	{
		// When full, the array grows by 16 slots and the existing boxes are copied over. The
		// returned value is the new box's index.
		if (m_NumBoxes == m_Boxes.Length)
		{
			UVBox[] temp = new UVBox[m_Boxes.Length+16];
			for (int i = 0; i < m_Boxes.Length; ++i)
			{
				temp[i] = m_Boxes[i];
			}

			m_Boxes = temp;
		}

		m_Boxes[m_NumBoxes] = zBoxInfo;
		m_NumBoxes++;
		return m_NumBoxes - 1;
	}

	public void UpdateCurrentBox()
	{
		// The reverse of the CurrentBox setter: it saves the sprite's current UVs and origin into
		// the selected box.
		m_Boxes[m_CurrentBox].m_UV1 = m_UV1;
		m_Boxes[m_CurrentBox].m_UV2 = m_UV2;
		m_Boxes[m_CurrentBox].m_Origin = m_SpriteOrigin;
	}
}
