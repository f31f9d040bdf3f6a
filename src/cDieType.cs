/*
 * A serializable record of a die type's identifiers, description and preview sprites.
 */
using System;
using UnityEngine;


[Serializable]
public class cDieType {
	public int TypeIndex;
	public string DieTypeID;
	public string DieDescription;
	
	public Sprite PreviewOuterSprite;
	public Sprite PreviewInnerSprite;

	public cDieType() {
		
	}
}
