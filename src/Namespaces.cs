// Namespaces that files still import but that hold no type any more: declared empty so those
// using lines stay valid.
namespace com.RalleVel.GameFramework.Abilities { }
namespace com.RalleVel.GameFramework.Advertisements { }
namespace com.RalleVel.GameFramework.Advises { }
namespace com.RalleVel.GameFramework.Components { }
namespace com.RalleVel.GameFramework.Economies.Boosts { }
namespace com.RalleVel.GameFramework.Economies.PiggyBank { }
namespace com.RalleVel.GameFramework.Game { }
namespace com.RalleVel.GameFramework.Generators.Currencies { }
namespace com.RalleVel.GameFramework.Generators.Hires { }
namespace com.RalleVel.GameFramework.Generators.Profits { }
namespace com.RalleVel.GameFramework.IdleNumbers { }
namespace com.RalleVel.GameFramework.MissionSystem { }
namespace com.RalleVel.GameFramework.Snaps { }
namespace com.RalleVel.GameFramework.Stores { }
namespace com.RalleVel.GameFramework.Translator { }
namespace com.RalleVel.GameFramework.UI { }
namespace com.RalleVel.DeathTycoon.Economies.TapEvents { }
namespace UI.Zones { }
namespace SaveData { }
