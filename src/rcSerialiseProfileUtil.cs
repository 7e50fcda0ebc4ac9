/*
 * Builds a slash-separated key prefix from a stack of path segments and reads values from a
 * SerializationInfo under that prefix. PushPath and PopPath must be paired around nested reads,
 * because every read prepends the current prefix to the value name.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

public class BaseSerialiseProfileUtil
{
  //===========================================================================
  List<string> m_pathSegments = new List<string>(64);
  //---------------------------------------------------------------------------

  //===========================================================================
  protected string m_completePath = string.Empty;
  //---------------------------------------------------------------------------

  //===========================================================================
  public BaseSerialiseProfileUtil()
	{
  }
  //---------------------------------------------------------------------------

  //===========================================================================
  public void PushPath( string name )
  {
    // Example: PushPath("player") then PushPath("stats") gives the prefix player/stats/, so a read
    // of coins uses the key player/stats/coins.
    m_pathSegments.Add(name);

	  m_completePath += name + "/";
  }
  //---------------------------------------------------------------------------

  //===========================================================================
  public void PopPath()
  {
	  // The prefix is rebuilt from the remaining segments; calling this with no segments pushed
	  // makes RemoveAt(-1) throw.
	  int lastSegmentIdx = m_pathSegments.Count - 1;
	  m_pathSegments.RemoveAt( lastSegmentIdx );

	  m_completePath = string.Empty;
	  foreach ( string pathStr in m_pathSegments )
	  {
		  m_completePath += pathStr + "/";
	  }
  }
  //---------------------------------------------------------------------------
}

//===========================================================================
public class LoadProfileUtil : BaseSerialiseProfileUtil
{
	/// <summary>
	/// Holds the stored name-value pairs that every read looks up; it is set once in the
	/// constructor.
	/// </summary>
	private SerializationInfo m_info;
  //---------------------------------------------------------------------------

  //===========================================================================
  public LoadProfileUtil( SerializationInfo info )
	{
    m_info = info;
	}
  //---------------------------------------------------------------------------

  //===========================================================================
  protected object GetValue( string valueName, Type type, object defaultValue )
	{
		// SerializationInfo.GetValue throws when the key is missing or the stored value cannot be
		// converted to type; either failure returns defaultValue instead.
		try
		{
			return m_info.GetValue( m_completePath + valueName, type );
		}
		catch ( Exception )
		{
			return defaultValue;
		}
	}
  //---------------------------------------------------------------------------

  //===========================================================================
	protected object GetValue( string valueName, Type type )
	{
		try
		{
			return m_info.GetValue( m_completePath + valueName, type );
		}
		catch ( Exception )
		{
			return null;
		}
	}
	//---------------------------------------------------------------------------

  //===========================================================================
	public T GetValue<T>( string valueName, T defaultValue )
	{
    return (T)GetValue( valueName, typeof(T), defaultValue );
	}
  //---------------------------------------------------------------------------

  //===========================================================================
	public T GetValue<T>( string valueName )
  {
    // A missing key yields null here; for a reference type T the result is null, while for a value
    // type T unboxing null throws.
    return (T)GetValue( valueName, typeof(T) );
  }
  //---------------------------------------------------------------------------
}
//---------------------------------------------------------------------------
