/*
 * Resolves every serialized type name against the currently executing assembly, ignoring the
 * recorded assembly name. This lets profile types load even if that assembly's identity changes.
 * Empty names give null.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

public sealed class VersionDeserializationBinder : SerializationBinder 
{  
  public VersionDeserializationBinder() 
  {
  }
  
  public override System.Type BindToType(string assemblyName, string typeName) 
  {
    if (!string.IsNullOrEmpty(assemblyName) && !string.IsNullOrEmpty(typeName)) 
  	{    	
      Type typeToDeserialize = null;
	    
	    assemblyName = Assembly.GetExecutingAssembly().FullName; 	

	    // Get the type using the typeName and assemblyName
	    typeToDeserialize = Type.GetType(String.Format("{0}, {1}", 
	      typeName, assemblyName));      
	    
	    // Null when the type is not found in that assembly.
	    return typeToDeserialize;
    }

    return null;
  }   
}
