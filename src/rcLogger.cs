using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Static logging wrapper that passes messages through only for allowed filters.
/// </summary>
public class rcLogger
{
    public enum LogFilters
    {
        all
    };

    // Instanced
    static bool initialised = false;

    // The type of logging we're allowing...
    static List<LogFilters> allowedFilters = new List<LogFilters>();

    /// <summary>
    /// Filters are added the first time any log method is called; all is the only one.
    /// </summary>
    static void InitLogger()
    {
        // These are all items that we want to run through the logger itself...
        allowedFilters.Add( LogFilters.all );
        initialised = true;
    }

    public static void Log( object msg, LogFilters filter = LogFilters.all )
    {
        if( !initialised )
        {
            InitLogger();
        }

        // Should we be outputting what they want
        if( allowedFilters.Contains( filter ) && msg != null )
        {
            Debug.Log( msg );
        }

    }

    public static void Log( object msg, UnityEngine.Object context, LogFilters filter = LogFilters.all )
    {

        if( !initialised )
        {
            InitLogger();
        }

        // Should we be outputting what they want
        if( allowedFilters.Contains( filter ) && msg != null )
        {
            Debug.Log( msg.ToString(), context );
        }

    }

    public static void LogWarning( String msg, LogFilters filter = LogFilters.all )
    {
        if( !initialised )
        {
            InitLogger();
        }

        // Should we be outputting what they want
        if( allowedFilters.Contains( filter ) )
        {
            Debug.LogWarning( msg );
        }

    }


    public static void LogError( String msg, LogFilters filter = LogFilters.all )
    {
        if( !initialised )
        {
            InitLogger();
        }

        // Should we be outputting what they want
        if( allowedFilters.Contains( filter ) )
        {
            Debug.LogError( msg );
        }

        
    }

}
