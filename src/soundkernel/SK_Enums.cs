using System;

namespace SoundKernel
{
    /// <summary>
    /// Source type: Vehicle, plane, train, veapon...
    /// </summary>
    public enum enActType
    {
        unknown = 0,
        road = 1,
        railway = 2,
        light_veapon = 3,
        heavy_veapon = 4,
        blast = 5,
        mil_vehicle = 6,
        plane = 7,
        helicopter = 8,
        supersonic = 9,
        air_veapon = 10,
    }

    /// <summary>
    /// Aiming type.
    /// </summary>
    public enum enAiming
    {
        sircle = 0,
        forwards = 1,
        at_point = 2
    }

    /// <summary>
    /// Assessment quantity details.
    /// </summary>
    public enum enDetailType
    {
        none = 0,
        octave = 1,
        third_oct = 2,
        metclass = 3,
        direction = 4,
        hour = 5,
        day = 6,
        week = 7,
        method = 8
    }

    /// <summary>
    /// Forest height class.
    /// </summary>
    public enum enForestType
    {
        none = 0,
        less_than_1m = 1,
        h_1_to_2m = 2,
        h_2_to_5m = 3,
        h_5_to_10m = 4,
        h_10_to_20m = 5,
        above_20m = 6
    }

    /// <summary>
    /// Frequency weighting.
    /// </summary>
    public enum enFreqWeight
    {
        lin = 0,
        A = 1,
        B = 2,
        C = 3,
        D = 4
    }

    /// <summary>
    /// Height reference.
    /// </summary>
    public enum enHeightBase
    {
        sea = 0,
        terr = 1
    }

    /// <summary>
    /// Source geometry type.
    /// </summary>
    public enum enPlaceType
    {
        point = 0,
        line = 1,
        area = 2,
        volume = 3
    }

    /// <summary>
    /// Quantity unit.
    /// </summary>
    public enum enQuantityUnit
    {
        events = 0,
        usehours = 1,
        ydt = 2
    }

    /// <summary>
    /// Roof type.
    /// </summary>
    public enum enRoofType
    {
        flat = 0,
        gabled = 1,
        hiproof = 2,
        slant_left = 3,
        slant_right = 4,
    }

    /// <summary>
    /// Terrain roughness.
    /// </summary>
    public enum enRoughness
    {
        /// <summary>
        /// N2kR turns these into roughness values 0, 0.25, 1, 3, 5 and 10, from plane through
        /// high_buildings.
        /// </summary>
        plane = 0,
        plown = 1,
        upto_1m = 2,
        upto_3m = 3,
        low_buildings = 4,
        high_buildings = 5
    }

    /// <summary>
    /// Evaluation quantities.
    /// </summary>
    public enum enSoundUnit
    {
        /// <summary>
        /// No member has the value 0, so a default-initialised field of this type holds no named
        /// quantity.
        /// </summary>
        LE = 1,
        Lslow = 2,
        Lfast = 3,
        Limp = 4,
        Leq = 5,
        Ldk = 6,
        Lall = 7,
        Lear = 8
    }

    /// <summary>
    /// Type of source sound representation.
    /// </summary>
    public enum enSourceType
    {
        continous = 0,
        events = 1
    }

    /// <summary>
    /// Type of spectrum.
    /// </summary>
    public enum enSpecType
    {
        /// <summary>
        /// The values are 1 and 3, not consecutive, so casting any other integer gives an unnamed
        /// value.
        /// </summary>
        octave = 1,
        third_oct = 3
    }

    /// <summary>
    /// Time weighting.
    /// </summary>
    public enum enTimeWeight
    {
        none = 0,
        DN = 1,
        DEN = 2,
        EFN = 3,
        D7_19 = 4,
        D7_23 = 5,
        N23_7 = 6,
        DK = 7
    }

    /// <summary>
    /// Topography vertical segment activity type.
    /// </summary>
    public enum enTopAct
    {
        none = 0,
        elevate = 1,
        sink = 2,
        both = 3
    }

    /// <summary>
    /// Topography section segment type to take into account for long distance propagation.
    /// </summary>
    public enum enTopDispType
    {
        unknown = 0,
        forest = 1,
        buildings = 2
    }

    /// <summary>
    /// Topography section segment type.
    /// </summary>
    public enum enTopSegType
    {
        nothing = 0,
        ground = 1,
        mound = 2,
        screenwall = 3,
        roadway = 4,
        pavement = 5,
        ditch = 6,
        cut_fill = 7,
        bridge_bottom = 8,
        housewall = 9,
        roof = 10,
        house_bottom = 11
    }

    /// <summary>
    /// Left or right side.
    /// </summary>
    public enum enVecSide
    {
        none = 0,
        right = 1,
        left = 2
    }

    /// <summary>
    /// Terrain surface type.
    /// </summary>
    public enum enGroundType
    {
        /// <summary>
        /// N2kR maps every member except unknown to a ground value. An unknown element keeps the
        /// value of the kept element before it, or 200000 at the start of a section.
        /// </summary>
        hard = 0,
        soft = 1,
        A = 2,
        B = 3,
        C = 4,
        D = 5,
        E = 6,
        F = 7,
        G = 8,
        unknown = 9,
        /// <summary>
        /// N2kR maps Index6 to a ground value of 6, far below A (12500).
        /// </summary>
        Index6 = 10
    }
}
