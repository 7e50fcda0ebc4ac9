using System;
using System.Runtime.Serialization;

/// ----------------------------------------------------------------------------
/// Utility class used during the serialisation process (saving) by the
/// player settings classes when reading or writing the savegame
/// ----------------------------------------------------------------------------
public class SaveProfileUtil : BaseSerialiseProfileUtil
{
  SerializationInfo m_info;

  public SaveProfileUtil(SerializationInfo info)
  {
    m_info = info;
  }

  /// <summary>
  /// Keys are prefixed with m_completePath, so the same valueName under different paths does not
  /// collide within one SerializationInfo.
  /// </summary>
  protected void AddValue(string valueName, object value, Type type)
  {
    m_info.AddValue(m_completePath + valueName, value, type);    
  }

  public void AddValue<T>(string valueName, T value)
  {
    AddValue(valueName, value, typeof(T));
  }
}
