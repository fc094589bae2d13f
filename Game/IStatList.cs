/*
 * Contract for objects holding a settable, replaceable List of T.
 */
using System.Collections.Generic;

 public interface IStatList<T>
 {
    List<T> StatList { get; set; }
 }
