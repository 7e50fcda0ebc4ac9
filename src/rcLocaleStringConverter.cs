/*
 * Shows localised text on a TextMesh. Init treats the mesh's current text as a string ID and
 * replaces it with the looked-up string. NewStringFromID and NewString write text only once Init
 * has found the TextMesh, and both stop a later Init from translating again.
 */
using UnityEngine;

public class rcLocaleStringConverter : MonoBehaviour {

	TextMesh	theTextMesh;
	
	bool		textIsID = true;
	
	// Use this for initialization
	void Start () {
	
	}
	
	
	public void Init() 
	{
		theTextMesh = GetComponent<TextMesh>();
		
		if(  theTextMesh && textIsID )
		{
			theTextMesh.text = rcStringMgr.GetString( theTextMesh.text );
		}		
	}
	
	public void NewStringFromID( string stringID )
	{
		 if( theTextMesh )
		{
			theTextMesh.text = rcStringMgr.GetString( stringID );
		}	
		
		textIsID = false;
	}
	
	public void NewString( string newString )
	{
		if( theTextMesh )
		{
            Debug.LogWarning("rcLocaleStringConverter::NewString: " + newString);
			theTextMesh.text = newString;
		}
		
		textIsID = false;
	}
}
