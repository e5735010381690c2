using System;
using System.Linq;

namespace LiniaModel
{    
    /// <summary>
    /// An Enum representing the different kinds of units.
    /// </summary>
    public enum BasicUnitKind
    {
        /// <summary>
        /// no unit type
        /// </summary>
        None,

        /// <summary>
        /// length unit kind (e.g. mm,m,feet ...etc)
        /// </summary>
        Length,
        
        /// <summary>
        /// force unit kind (e.g. N , kgf, tonef, pound ...etc)
        /// </summary>
        Force,

        /// <summary>
        /// temprature unit kind (e.g. Celsius, Fahrenheit degree ...etc)
        /// </summary>
        Temp,
        
        /// <summary>
        /// angle unit kind (e.g. mils, degree, minutes, seconds ...etc)
        /// </summary>
        Angle,

        /// <summary>
        /// time unit kind (e.g millisecond, second, day, hour, year ....etc)
        /// </summary>
        Time
    }

    /// <summary>
    /// Represetns the different load dictions in the system
    /// </summary>
    public enum LoadDir
    {
        /// <summary>
        /// Value represents load in X dirction
        /// </summary>
        DirX,

        /// <summary>
        /// Value represents load in Y dirctions
        /// </summary>
        DirY,

        /// <summary>
        /// Value represents new in z direction - not implemented
        /// </summary>
        DirZ
    }

    /// <summary>
    /// Represents the different loading cases
    /// </summary>
    public enum LoadCaseType
    {
        /// <summary>
        /// No category is represented by this value
        /// </summary>
        Generic = 0,

        /// <summary>
        /// Dead loading condition
        /// </summary>
        Dead,

        /// <summary>
        /// Live loading condition
        /// </summary>
        Live,

        /// <summary>
        /// Wind loading condition
        /// </summary>
        Wind,
        
        /// <summary>
        /// Seism loading condition
        /// </summary>
        Seism,
        
        /// <summary>
        /// Earth Pressure loading condition
        /// </summary>
        EarthPressure,
        
        /// <summary>
        /// Liquid Pressure loading condition
        /// </summary>
        LiquidPressure,
        
        /// <summary>
        /// Settlement condition
        /// </summary>
        Settlement,

        /// <summary>
        /// Temperature load condition
        /// </summary>
        Temperature
    }

    /// <summary>
    /// Represents the degrees of freedoms.
    /// </summary>
    [Flags]
    public enum DOF : byte
    {
        /// <summary>
        /// No degrees of freedom.
        /// </summary>
        None = 0,

        /// <summary>
        /// X degree of freedom.
        /// </summary>
        Dx = 1,
        /// <summary>
        /// Y degree of freedom.
        /// </summary> 
        Dy = 2,
        /// <summary>
        /// Rotational degree of freedom.
        /// </summary>
        Gz = 4
    }
    
    /// <summary>
    /// Represents the kind of operation to the structure database.
    /// </summary>
    public enum OperationKind
    {
        /// <summary>
        /// No operation happen on the structure.
        /// </summary>
        NewModel,
        /// <summary>
        /// Represents an undefined Operation.
        /// </summary>
        Undefined,

        /// <summary>
        /// A node was added.
        /// </summary>
        NewNode,

        /// <summary>
        /// A node was modified.
        /// </summary>
        ModifyNode,

        /// <summary>
        /// A node was deleted.
        /// </summary>
        DeleteNode,

        /// <summary>
        /// A Member was added.
        /// </summary>
        NewMember,

        /// <summary>
        /// A Member was modified.
        /// </summary>
        ModifyMember,

        /// <summary>
        /// A member was deleted.
        /// </summary>
        DeleteMember,
    }
    
    /// <summary>
    /// Sets the SLF load directions.
    /// </summary>
    public enum SlfWDir
    {
        /// <summary>
        /// Zero is the default of any SlfWDir field or array element, so an unset direction reads
        /// as None rather than as a real direction.
        /// </summary>
        None = 0,
        /// <summary>
        /// The numbers are given explicitly, so reordering the members does not change what an
        /// integer cast yields; changing a number changes what any existing integer value maps to.
        /// </summary>
        YNeg = 1,
        /// <summary>
        /// On each axis the negative direction sits just below the positive one, as YNeg 1 and YPos
        /// 2.
        /// </summary>
        YPos = 2,
        /// <summary>
        /// The X axis follows the Y axis, so 1 and 2 are the Y directions and 3 and 4 the X
        /// directions.
        /// </summary>
        XNeg = 3,
        /// <summary>
        /// C# allows casting any integer to SlfWDir, so a value outside 0 to 4 yields an unnamed
        /// member; Enum.IsDefined can check for that.
        /// </summary>
        XPos = 4,
    }

    /// <summary>
    /// Represents To type of display people could choose from.
    /// </summary>
    [Flags]
    public enum Select : byte
    {
        /// <summary>
        /// Select no objects.
        /// </summary>
        None = 0,

        /// <summary>
        /// Select Nodes only.
        /// </summary>
        Nodes = 1,

        /// <summary>
        /// Select Members only.
        /// </summary>
        Members = 2,

        /// <summary>
        /// Select loads only.
        /// </summary>
        Loads = 4
    }
}
