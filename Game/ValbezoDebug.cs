/*
 * Passes a message to Unity's logger only if it clears two checks against its level. The first
 * compares the level with a global minimum read from the build-config variable valbezo.logLevel.
 * The second finds the message's category from a bracketed tag at its start, then compares the
 * level with the level set for that category or for its nearest configured ancestor. The tag map
 * and the category levels come from the LogCategories XML resource, which is loaded once, on the
 * first message that passes the global check.
 */
using System.Collections.Generic;
using Valbezo.Utils;
using UnityEngine;

public class ValbezoDebug
{
    //  //////////////////////////////////////////////////////////////////////
    //  Constantes.
    //  //////////////////////////////////////////////////////////////////////.
    private enum ELogLevel
    {
        /// <summary>
        /// Order matters: a check passes when the message level is greater than or equal to the
        /// threshold. A threshold of NONE therefore blocks all three message levels, and a
        /// threshold of WARNING blocks only NORMAL.
        /// </summary>
        NORMAL,
        WARNING,
        ERROR,
        NONE
    }

    //  //////////////////////////////////////////////////////////////////////
    //  Variables privées.
    //  //////////////////////////////////////////////////////////////////////
    private static bool                                 _loaded                         = false;
    /// <summary>
    /// True while the build-config lookup runs; a Log call made during that lookup passes the
    /// global check at once instead of starting a second lookup.
    /// </summary>
    private static bool                                 _internalCall                   = false;
    private static Dictionary< string, string >         _fullCategoryPathByTag          = new Dictionary< string, string >();
    private static Dictionary< string, ELogLevel >      _logLevelByCategory             = new Dictionary< string, ELogLevel >();

    //  //////////////////////////////////////////////////////////////////////
    //  Métodos públicos.
    //  //////////////////////////////////////////////////////////////////////
    public static void Log( string message )
    {
        if( ShouldProcessMessage( message, ELogLevel.NORMAL ) )
        {
            UnityEngine.Debug.Log(message);
        }
    }

    public static void LogWarning( string message )
    {
        if( ShouldProcessMessage( message, ELogLevel.WARNING ) )
        {
            UnityEngine.Debug.LogWarning(message);
        }
    }

    public static void LogError( string message )
    {
        if( ShouldProcessMessage( message, ELogLevel.ERROR ) )
        {
            UnityEngine.Debug.LogError(message);
        }
    }

    //  //////////////////////////////////////////////////////////////////////
    //  Métodos privados.
    //  //////////////////////////////////////////////////////////////////////
    private static bool ShouldProcessMessage( string message, ELogLevel eLevel )
    {
        // Because && short-circuits, categories are neither loaded nor looked up for messages that
        // the global level already drops.
        return ShouldProcessMessageBuildConfigGlobalSetting( eLevel ) && ShouldProcessMessageCategorySettings( message, eLevel );
    }

    private static bool ShouldProcessMessageBuildConfigGlobalSetting( ELogLevel eLevel )
    {
        if( _internalCall )
        {
            return true;
        }

        _internalCall   = true;
        bool bResult    = ShouldProcessMessageBuildConfigGlobalSettingNoWrapper( eLevel );
        _internalCall   = false;

        return bResult;
    }

    private static bool ShouldProcessMessageBuildConfigGlobalSettingNoWrapper( ELogLevel eLevel )
    {
        // Si no esta definido el nivel de log, entonces se muestra todo (útil para cualquier entorno que no sea el de deploy).
        if( BuildConfigVariables.Instance.ContainsVariable( "valbezo.logLevel" ) == true )
        {
            // Without the variable, every message passes. With valbezo.logLevel set to warning,
            // warnings and errors pass and plain logs are dropped.
            return eLevel >= GetLogLevelFromString( BuildConfigVariables.Instance.GetVariable( "valbezo.logLevel" ) );
        }
        else
        {
            return true;
        }
    }

    private static bool ShouldProcessMessageCategorySettings( string message, ELogLevel eLevel )
    {
        // Cargar la configuración actualmente.
        if( _loaded == false )
        {
            LoadCategoriesAndConfiguration();
        }

        // Obtener la categoría actual.
        string sCurrentCategory = GetMessageCategory( message );

        // Comprobar si los mensajes de está y el mayor nivel encontrado en su árbol de categorias debe mostrarse.
        while( sCurrentCategory != null )
        {
            // Comprobar la configuración actual a la categoría actual.
            if( _logLevelByCategory.ContainsKey( sCurrentCategory ) == true )
            {
                // The nearest configured category decides, even when an ancestor is stricter: with
                // /Net at error and /Net/Shop at normal, a warning from /Net/Shop passes.
                return eLevel >= _logLevelByCategory[ sCurrentCategory ];
            }

            sCurrentCategory = GetParentCategory( sCurrentCategory );
        }

        // Si la categoría no esta anotada en ningún punto de su árbol, entonces se muestra.
        return true;
    }

    private static ELogLevel GetLogLevelFromString( string slogLevel )
    {
        if( slogLevel == "none" )
        {
            return ELogLevel.NONE;
        }

        if( slogLevel == "error" )
        {
            return ELogLevel.ERROR;
        }

        if( slogLevel == "warning" )
        {
            return ELogLevel.WARNING;
        }

        // Matching is exact and case-sensitive, so any other string, Error included, means NORMAL,
        // which lets every level through.
        return ELogLevel.NORMAL;
    }

    private static string GetMessageCategory( string message )
    {
        // Obtener la categoría del texto capturando los caracteres entre '[' y ']'.
        int nEndTagPosition = message.IndexOf( ']' );

        // A tag counts only when the message starts with '[' and a ']' follows; "[ Shop ] text"
        // gives the trimmed tag Shop. A missing or unknown tag falls to /NoCategory, which a
        // top-level element named NoCategory can configure.
        if( nEndTagPosition > 0 && message[ 0 ] == '[' )
        {
            string sTag = message.Substring( 1, nEndTagPosition - 1 ).Trim();

            // Recuperar la categoría asociada al tag.
            if( _fullCategoryPathByTag.ContainsKey( sTag ) == true )
            {
                return _fullCategoryPathByTag[ sTag ];
            }
        }

        // Si no existe tag se considera la categoría base.
        return "/NoCategory";
    }

    // Dada una categoría toma el nombre que indica el path de la categoría padre. Si no existe una categoría padre, devuelve null.
    private static string GetParentCategory( string categoryName )
    {
        int nLastSlashIndex = categoryName.LastIndexOf( '/' );

        // Paths built by LoadChildCategories start with '/'. So /Net/Shop yields /Net, while /Net,
        // whose only slash is at index 0, yields null and ends the ancestor walk.
        if( nLastSlashIndex > 0 )
        {
            return categoryName.Substring( 0, nLastSlashIndex );
        }

        return null;
    }

    private static void LoadCategoriesAndConfiguration()
    {
        // Cargar las categorías.
        LoadCategories();

        // Cargar la configuración.
        LoadConfiguration();

        // The flag is set even when the resource is missing, so loading is tried only once; with
        // no resource, every message passes the category check.
        _loaded = true;
    }

    private static void LoadCategories()
    {

        Object oCategoriesFile = Resources.Load( "LogCategories" );
        if( oCategoriesFile != null )
        {
            // ToString on a loaded TextAsset returns its text, which is parsed as XML. The root's
            // children become top-level categories under an empty parent path.
            string          sCategories = oCategoriesFile.ToString();
            XMLParser       xmlParser   = new XMLParser( sCategories );

            xmlParser.Parse();

            XMLElement      xmlRoot     = xmlParser.XMLRootElement;

            LoadChildCategories( xmlRoot, string.Empty );
        }
    }

    // Carga las categorías hijas de un padre determinado.
    private static void LoadChildCategories( XMLElement parent, string categoryName )
    {
        foreach( IXMLNode child in parent.Children )
        {
            // Si es un tag.
            if( child.type == XMLNodeType.Text )
            {
                // Separar los tags de la categoría por comas y limpiar los espacios.
                string[] sCategoryTags = child.value.Split( ',' );

                // A Tag child holds a comma-separated list, and each tag in it maps to the path of
                // the element that contains it.
                for( int i = 0; i < sCategoryTags.Length; ++i )
                {
                    string sTag = sCategoryTags[ i ].Trim();

                    // Para cada tag se añade en el diccionario que lo asocia con su path completo.
                    if( _fullCategoryPathByTag.ContainsKey( sTag ) == true )
                    {
                        // Unity's logger is called directly because _loaded is still false during
                        // loading, so a ValbezoDebug call here would start loading again. A
                        // duplicate tag keeps the later category.
                        UnityEngine.Debug.LogError( "[ValbezoDebug] The tag \"" + sTag + "\" has already been associated with the category \"" + _fullCategoryPathByTag[ sTag ] + "\" replacing it by \"" + categoryName + "\"." );
                    }

                    _fullCategoryPathByTag[ sTag ] = categoryName;
                }
            }
            // Si es un elemento.
            else if( child.type == XMLNodeType.Element )
            {
                // Obtener los datos de la categoría.
                string sChildName;
                if( !Valbezo.XMLHelper.StringAttribute( ( XMLElement ) child, "name", out sChildName, string.Empty ) )
                {
                    UnityEngine.Debug.LogWarning( "[Shop] Unable to retrieve the name attribute of an item." );
                    // An element without a name attribute is skipped along with all of its
                    // children, since the recursion below is never reached.
                    continue;
                }

                // El nombre de la categoría no es el atributo sino la concatenación del atributo al nombre de la categoría padre.
                sChildName = categoryName + "/" + sChildName;

                // Obtener el nivel de log para esta categoría.
                string sLogLevel;

                if( Valbezo.XMLHelper.StringAttribute( ( XMLElement ) child, "level", out sLogLevel, string.Empty ) )
                {
                    // Without a level attribute, the category stays out of _logLevelByCategory, so
                    // its messages take the level of the nearest configured ancestor.
                    _logLevelByCategory[ sChildName ] = GetLogLevelFromString( sLogLevel );
                }

                // Cargar las categorías hijas de esta categoría.
                LoadChildCategories( ( XMLElement ) child, sChildName );
            }
        }
    }

    private static void LoadConfiguration()
    {

    }
}
namespace Valbezo { public class ValbezoDebug : global::ValbezoDebug {} }
