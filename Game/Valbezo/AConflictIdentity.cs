/*
 * Empty base type that lets each platform driver pass its own conflict handle through the shared
 * save signatures.
 */
using UnityEngine;

namespace Valbezo {
public abstract class AConflictIdentity {

}

}
