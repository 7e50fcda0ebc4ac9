/*
 * Defines a base type whose four virtual hooks, for saving, loading, fixing up and resetting
 * profile data, do nothing until a subclass overrides them. Saving receives a SaveProfileUtil,
 * while loading and fixup both receive a LoadProfileUtil, so a subclass reads and writes its
 * values through those helpers.
 */
using UnityEngine;

/// <summary>
/// The constructor keeps no state, so each subclass holds all of its own data.
/// </summary>
public class BaseGameData
{
  //===========================================================================
  public BaseGameData()
  {
  }
  //---------------------------------------------------------------------------

  //===========================================================================
  public virtual void OnSaveProfileData( SaveProfileUtil profile )
  {
    // override
  }
  //---------------------------------------------------------------------------

  //===========================================================================
  public virtual void OnLoadProfileData( LoadProfileUtil profile )
  {
    // override
  }
  //---------------------------------------------------------------------------

  //===========================================================================
  public virtual void OnFixupProfileData( LoadProfileUtil profile )
  {
    // override
  }
  //---------------------------------------------------------------------------

  //===========================================================================
  public virtual void OnResetProfileData()
  {
    // override
  }
  //---------------------------------------------------------------------------
}
