using System;

namespace SoundKernel
{
    /// <summary>
    /// Structure holding the graphical vector data
    /// </summary>
    public struct typGeoVector2D
    {
        /// <summary>
        /// Consumers take uX, uY as the unit direction from point 1 to point 2, and D as the
        /// segment length. skMirror2D reflects with uX, uY, and the screen and road sections
        /// compare distances along the ray against D.
        /// </summary>
        public double X1;
        public double Y1;
        public double X2;
        public double Y2;
        public double dX;
        public double dY;
        public double D;
        public double uX;
        public double uY;
    }

    /// <summary>
    /// Structure to hold source correction from directivity and barriers.
    /// </summary>
    public struct typDescreteSources
    {
        /// <summary>
        /// kx, ky are plan coordinates and kz is the height, as filled by skKernel from a source's
        /// vertex offsets.
        /// </summary>
        internal double kx;
        internal double ky;
        internal float kz;
        internal int SourceIndex;
        /// <summary>
        /// One value per frequency band, added in dB before conversion to energy. It must have at
        /// least skKernel.numFreq entries.
        /// </summary>
        internal float[] Correction;
        /// <summary>
        /// Share of the source's energy carried by this point, 1 / number of points. Four points
        /// give 0.25 each.
        /// </summary>
        internal float Fraction;
    }

    /// <summary>
    /// Structure to hold the ground profile around the ray.
    /// </summary>
    public struct typTerrSection
    {
        public float x1;
        public float y1;
        public float z1;

        public float x2;
        public float y2;
        public float z2;

        public float Wind;
        public float Temp;
        public float TempGrad;
        public float RH;
        public float C0;

        public int nt;
        public typTerrElement[] Elem;
    }

    /// <summary>
    /// Structure to hold the parameters of one segment of the ground profile along the ray.
    /// </summary>
    public struct typTerrElement
    {
        /// <summary>
        /// Horizontal distance from the start of the section to this point. skTopGrid.GetSection
        /// writes it as a running distance along the ray.
        /// </summary>
        public float dist_h;

        /// <summary>
        /// Height at dist_h: the terrain height for grid sections, the wall or mound height for
        /// screens and roads.
        /// </summary>
        public float height;

        /// <summary>
        /// Shape of the segment
        /// </summary>
        public enTopSegType SegType;

        /// <summary>
        /// Horizontal length of the segment
        /// </summary>
        public float length;

        /// <summary>
        /// Roughness length parameter used for attenuation of low frequencies below 32 Hz.
        /// </summary>
        public enRoughness rough;

        /// <summary>
        /// Type of surface overlaying the ground segment such as forest or buildings
        /// </summary>
        public enTopDispType scatter_type;
        /// <summary>
        /// Height of surface overlayed upon the segment
        /// </summary>
        public float scatter_height;
        public float scatter_alpha;
        public float scatter_nQ;
        public float scatter_thick;

        /// <summary>
        /// Porosity parameter of the ground surface.
        /// </summary>
        public enGroundType GroundType;

    }

    /// <summary>
    /// Description of given single spectrum source type.
    /// </summary>
    public struct typSubSource
    {
        /// <summary>
        /// Only for special occupation -  MOBILE
        /// </summary>
        public float dH;
        /// <summary>
        /// Spectrum type.
        /// </summary>
        public enSpecType typF;
        /// <summary>
        /// Index to the first value in the spectral vector.
        /// </summary>
        public int firstF;
        /// <summary>
        /// Number of values in the spectral vector.
        /// </summary>
        public int numF;
        /// <summary>
        /// Number of velocities
        /// </summary>
        public int numV;
        /// <summary>
        /// Number of source points
        /// </summary>
        public int numP;
        /// <summary>
        /// Type of noise
        /// </summary>
        public enSourceType typNoise;
        /// <summary>
        /// SoundPowerLevel (Lw)
        /// </summary>
        public float Lw;
        public float Ls;
        public float Lf;
        public float Li;
        /// <summary>
        /// Emission spectrum matrix.
        /// </summary>
        public float[,,] dL;

    }

    /// <summary>
    /// Structure to hold the point coordinates.
    /// </summary>
    public struct typPoint
    {
        public double X;
        public double Y;
        /// <summary>
        /// Height is single precision, while plan coordinates stay double for large map offsets.
        /// </summary>
        public float Z;
    }

    /// <summary>
    /// Structure that holds parameters for the amount of specific acoustical data.
    /// </summary>
    public struct typUnit
    {
        /// <summary>
        /// Type of unit. 
        /// </summary>
        public enSoundUnit Unit;

        /// <summary>
        /// Type of spectrum weighting.
        /// </summary>
        public enFreqWeight FW;

        /// <summary>
        /// If 0 - no level correction, 
        /// If >0 - Level shift limit. This variable correct the minimal value of levels
        /// </summary>
        public float f1;

        /// <summary>
        /// If 0 - no level correction, 
        /// If different from 0, then for levels 120 [dBA] f1 = 100 [dBA] and 116 [dBA] f2 = 96 [dBA]
        /// If same as f1, then level is capped at this maximal value.
        /// </summary>
        public float f2;

        /// <summary>
        /// Type of time weighting.
        /// </summary>
        public enTimeWeight TW;

        /// <summary>
        /// Tolerance threshold that sort out all levels below in summary level estimation.
        /// </summary>
        public float Toler;

        public float L1;
        public float L2;
    }
}
