namespace SensiSync.Core
{
    /// <summary>
    /// The 17 Windows pointer roles, in the order Windows keeps them in a scheme and in
    /// HKCU\Control Panel\Cursors. The names are the registry value names and the values index
    /// every path array, so neither may change.
    /// </summary>
    internal enum CursorRole
    {
        Arrow, Help, AppStarting, Wait, Crosshair, IBeam, NWPen, No,
        SizeNS, SizeWE, SizeNWSE, SizeNESW, SizeAll, UpArrow, Hand, Pin, Person
    }

    /// <summary>The drawing a topic style adds as a badge and as its busy pointer; None draws none.</summary>
    internal enum Motif
    {
        None,
        // Busy and work motifs
        Lightning, Gear, Blueprint, Pencil, Cad, Bim, Media, Units,
        DataCenter, Battery, Water, Solar, HardHat, Spda, Panel, Multimeter, Tower,
        Atom, Equalizer, Bubbles, Snowflake, Portal,
        Chart, Coin, Briefcase, Mail, Calendar, Target, Presentation, Pie, Cloud, Lock,
        Building, Checklist, Contract, Wifi, Chat, Truck,
        // Fun motifs
        Spider, GreenFist, WizardHat, Survival, Clapper, Popcorn, Ufo, Ghost, Hero, Rocket,
        Sheriff, Shuriken, Magnifier, Skull, SkullNeon, Pirate, Calavera,
        Cat, Dog, Fish, Butterfly, Bird, Bee, Paws,
        Heart, Star, Music, Coffee, Clock, Bulb, Crown, Diamond
    }

    /// <summary>An animated theme with its own arrow and busy drawings; None uses the base arrow.</summary>
    internal enum CursorTheme
    {
        None, Dot, Cross, Wand, Drums, Sniper, Saber, Fire, Rainbow, Radar, Comet, Glitch, Hologram,
        Bomb, Mining, Arcade, Rpg, BattleRoyale, Soccer, Racing
    }

    internal enum ArrowShape { Classic, Sharp, Small, Rounded }

    internal enum CursorFinish { Solid, Neon, Hollow, Gradient, Glass }

    /// <summary>Extra motion painted over the roles that accept it; None adds nothing.</summary>
    internal enum CursorMotion { None, Waves, Shine, Sparkle, Breathe, Orbit }
}
