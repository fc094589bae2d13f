/*
 * The project's namespaces that files name only in their using lines; nothing is declared in them.
 */
namespace Valbezo.Sound { }
namespace Valbezo.Awards { }
namespace ValbezoAudio { }
namespace TowerDefence { }
namespace Infos { }
