/*
 * Stat contract exposing a Guid, a fixed-state check and a content Type.
 */
using System;
public interface IStat
{
    bool IsFixed();
    string Guid { get; set; }
    Type GetContentType();
}
