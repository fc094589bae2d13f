/*
 * Logs which textures, audio clips, game objects and sprite atlases are loaded, and unloads atlas
 * textures that no active sprite draws from. FindObjectsOfTypeAll returns every loaded object,
 * including assets and inactive objects, while FindObjectsOfType returns only active scene
 * objects. Comparing the two separates atlases that are in memory from atlases that are in use.
 * Objects with empty names are skipped.
 */
using System.Collections.Generic;
using UnityEngine;

public class DebugConsoleLeaks : MonoBehaviour
{
    private void ListLoadedTextures()
    {
        Texture[]   textures    = ( Texture[] ) Resources.FindObjectsOfTypeAll( typeof( Texture ) );
        string      text        = string.Empty;

        for( int i = 0; i < textures.Length; ++i )
        {
            if( textures[ i ].name == string.Empty )
            {
                continue;
            }

            // Only textures above 10000 pixels are listed, and the size is in thousands of pixels
            // by integer division: a 256 by 256 texture has 65536 pixels and shows as 65k.
            if( textures[ i ].width * textures[ i ].height > 10000 )
            {
                text += i + ". " + textures[ i ].name + " size " + ( textures[ i ].width * textures[ i ].height / 1000 ) + "k \n";
            }

            // At index 500 the text gathered so far is logged and cleared, so a long list goes out
            // as two messages.
            if( i == 500 )
            {
                ValbezoDebug.Log( text );
                text = string.Empty;
            }
        }

        ValbezoDebug.Log( text );
        text = string.Empty;

        UISprite[] sprites = (UISprite[])FindObjectsOfType( typeof( UISprite ) );

        foreach( UISprite sp in sprites )
        {
            text += sp.name + " Atlas : " + sp.atlas.name + "\n";
        }

        ValbezoDebug.Log( text );
    }

    private void UnloadAtlas()
    {
        UIAtlas[]       atlasList           = ( UIAtlas[] ) Resources.FindObjectsOfTypeAll( typeof( UIAtlas ) );
        List< string >  usedTextureName     = new List< string >();
        string          text                = string.Empty;

        for( int i = 0; i < atlasList.Length; ++i )
        {
            if( atlasList[ i ].name == string.Empty )
            {
                continue;
            }


            // Every loaded atlas name is recorded here, whether or not any sprite draws from it.
            usedTextureName.Add( atlasList[ i ].name );

            text += i + ". " + atlasList[ i ].name + " \n";

            if( i == 500 )
            {
                ValbezoDebug.Log( text );
                text = string.Empty;
            }
        }

        ValbezoDebug.Log( text );
        text = string.Empty;

        UISprite[]      sprites         = ( UISprite[] ) FindObjectsOfType( typeof( UISprite ) );
        List< string >  usedAtlasName   = new List< string >();

        foreach( UISprite sp in sprites )
        {
            text += sp.name + " Atlas : " + sp.atlas.name + "\n";

            // Each distinct atlas used by an active sprite is recorded and logged only once.
            if( usedAtlasName.Contains( sp.atlas.name ) == false )
            {
                usedAtlasName.Add( sp.atlas.name );
                ValbezoDebug.Log( "Atlas used : " + sp.atlas.name );
            }
        }

        ValbezoDebug.Log( text );

        Texture[] textures = ( Texture[] ) Resources.FindObjectsOfTypeAll( typeof( Texture ) );

        for( int i = 0; i < textures.Length; ++i )
        {
            // A texture is unloaded only if its name equals a loaded atlas name that no active
            // sprite uses. With atlases A and B loaded and sprites only on A, the texture named B
            // is unloaded.
            if( usedAtlasName.Contains( textures[ i ].name ) == false && usedTextureName.Contains( textures[ i ].name ) )
            {
                ValbezoDebug.Log( "Atlas removed : " + textures[ i ].name );
                Resources.UnloadAsset( textures[ i ] );
            }
        }
    }

    private void ListLoadedAudio()
    {
        AudioClip[] clips   = ( AudioClip[] ) Resources.FindObjectsOfTypeAll( typeof( AudioClip ) );
        string      text    = string.Empty;

        for( int i = 0; i < clips.Length; ++i )
        {
            if( clips[ i ].name == string.Empty )
            {
                continue;
            }

            // Length is the clip duration in seconds.
            text += i + ". " + clips[ i ].name + "length " + clips[ i ].length + "\n";
        }

        ValbezoDebug.Log( text );
    }

    private void ListLoadedGameObjects()
    {
        var     objectList  = Resources.FindObjectsOfTypeAll( typeof( GameObject ) );
        string  text        = string.Empty;

        for( int i = 0; i < objectList.Length; ++i )
        {
            if( objectList[ i ].name == string.Empty )
            {
                continue;
            }

            text += i + ". " + objectList[ i ].name + "\n";
        }

        ValbezoDebug.Log( text );
    }
}
