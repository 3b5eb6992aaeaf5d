/*
 * Computes per-band propagation corrections for one ray over 27 bands. N2kR turns the ground
 * profile in a typTerrSection into the point arrays that the native N2000 routine in ProP2P.dll
 * expects, and converts the band levels it returns into linear energy factors. AirAbs evaluates
 * air absorption in each band through AirAtt. The methods share no state, and each call allocates
 * its own arrays. The spacing step in N2kR only pushes points forward, so Section.Elem should
 * arrive ordered by dist_h, as skTopography builds it.
 */
using System;

namespace SoundKernel
{
    /// <summary>
    /// Calculation method according to ISO 9613-2 for long distances.
    /// </summary>
    public class skProp
    {
        /// <summary>
        /// Native entry point; every argument is passed by ref, so the routine receives addresses.
        /// ref ddif[0], ref XYZ[0, 0] and ref xzcat[0] hand over the start of each array's
        /// contiguous storage, which the routine reads or fills beyond the first element.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ProP2P.dll")]
        private static extern void N2000(ref double dl, ref int nxz, ref double xz, ref double hsv, ref double hrv, ref double z0, ref double zu, ref double u, ref double su, ref double t0, ref double dtdz, ref double sdtdz, ref double cv2, ref double ct2, ref double rh, ref int nscat, ref double xzcat, ref int dummy);
        public skProp()
        {
        }

        /// <summary>
        /// Calculates the attenuation provided by diffraction and scattering according to ISO 9613-2.
        /// </summary>
        /// <param name="Section">Object that describes the ground segments along the ray.</param>
        /// <param name="hs">Source height above ground.</param>
        /// <param name="hr">Receiver height above ground.</param>
        /// <param name="Scatter">Take scattering by forest into account.</param>
        /// <param name="dummy">Passed through to the solver.</param>
        /// <returns>Diffraction attenuation</returns>
        public static double[] N2kR(typTerrSection Section, double hs, double hr, bool Scatter, int dummy)
        {
            // Holds the 27 band values written by N2000; they start at zero, so any band left
            // unwritten converts to a factor of 1.
            double[] ddif = new double[27];
            for (int i = 0; i < 27; i++)
            { ddif[i] = 0; }
            int n = Section.Elem.Length;
            // Point table for the solver: row 0 is distance, row 1 height, row 2 the ground value,
            // row 3 roughness. .NET stores it row-major, so row r starts 1000 doubles after row
            // r-1, and at most 1000 kept points fit.
            double[,] XYZ = new double[15, 1000];

            // Indices of the first and last kept points higher than 4.5, or -1 when there are
            // none; j counts the kept points.
            int forest_ini = -1;
            int forest_end = -1;
            int j = 0;
            // G is declared outside the loop, so an element whose GroundType matches none of the
            // cases below (such as unknown) reuses the previous element's value, or 200000 for the
            // first element.
            double G = 200000;
            for (int i = 0; i < n; i++)
            {
                // An element equal to its predecessor in distance, height and ground type adds
                // nothing and is skipped, so there can be fewer kept points than n.
                bool dublicate = false;
                if (i > 0 && Section.Elem[i - 1].dist_h == Section.Elem[i].dist_h && Section.Elem[i - 1].height == Section.Elem[i].height && Section.Elem[i - 1].GroundType == Section.Elem[i].GroundType)
                {
                    dublicate = true;
                }
                if (!dublicate)
                {
                    if (Section.Elem[i].GroundType == enGroundType.A) G = 12500;
                    if (Section.Elem[i].GroundType == enGroundType.B) G = 31500;
                    if (Section.Elem[i].GroundType == enGroundType.C) G = 80000;
                    if (Section.Elem[i].GroundType == enGroundType.D) G = 200000;
                    if (Section.Elem[i].GroundType == enGroundType.E) G = 500000;
                    if (Section.Elem[i].GroundType == enGroundType.F) G = 2000000;
                    if (Section.Elem[i].GroundType == enGroundType.G) G = 20000000;
                    if (Section.Elem[i].GroundType == enGroundType.soft) G = 200000;
                    if (Section.Elem[i].GroundType == enGroundType.hard) G = 20000000;
                    if (Section.Elem[i].GroundType == enGroundType.Index6) G = 6;
                    // terrR is reset for each element; each roughness class maps to the listed
                    // value, e.g. upto_3m gives 3.00.
                    double terrR = 0;
                    if (Section.Elem[i].rough == enRoughness.plane) terrR = 0.00;
                    if (Section.Elem[i].rough == enRoughness.plown) terrR = 0.25;
                    if (Section.Elem[i].rough == enRoughness.upto_1m) terrR = 1.00;
                    if (Section.Elem[i].rough == enRoughness.upto_3m) terrR = 3.00;
                    if (Section.Elem[i].rough == enRoughness.low_buildings) terrR = 5.00;
                    if (Section.Elem[i].rough == enRoughness.high_buildings) terrR = 10.00;
                    XYZ[0, j] = Section.Elem[i].dist_h;
                    XYZ[1, j] = Section.Elem[i].height;
                    XYZ[2, j] = G;
                    XYZ[3, j] = terrR;
                    if (XYZ[1, j] > 4.5)
                    {
                        if (forest_ini < 0) forest_ini = j;
                        forest_end = j;
                    }
                    j++;
                }
            }
            double ns = hs;
            double nr = hr;
            double z0 = 0.025;
            double zu = 10.0;
            double u = Section.Wind;
            double su = 0.00;
            double t0 = Section.Temp;
            double dtdz = Section.TempGrad;
            double sdtdz = 0.00;
            double cv2 = 0.12;    //[cv2] = m^(-2/3)
            double ct2 = 0.008;    //[ct2] = K^2 * m^(-2/3)
            double rh = Section.RH;
            int nscat = 0;      //1 - чтобы работал forest
            //Данные для forest
            double[] xzcat = { 1.0, 0.0, 1.0, 0.0, 0.0, 0.0, 0.0 };
            // The forest block is used only when scattering is requested and at least two kept
            // points exceed 4.5; otherwise nscat stays 0 and xzcat keeps its defaults.
            if (Scatter && forest_ini != forest_end)
            {
                nscat = 1;
                xzcat[0] = XYZ[0, forest_ini - 1];
                xzcat[1] = XYZ[0, forest_end - 1];
                xzcat[2] = 0.03;//хвойный,200 стволов
                xzcat[3] = 5.0;//высота
                xzcat[4] = 0.36;//просвет леса по вертикали
                xzcat[5] = 0.7;//просвет леса по горизонтали
                xzcat[6] = 0.0;

                //Основной массив без растительности
                forest_end++;

                // Moves the points after the last high point down to just after the first one,
                // which drops the high points in between. Example: j=10 and high points 3..6 give
                // forest_end 7; points 7, 8 and 9 move to 4, 5 and 6, and j becomes 7.
                for (int i = 0; i < (j - forest_end); i++)
                {
                    XYZ[0, forest_ini + 1 + i] = XYZ[0, forest_end + i];
                    XYZ[1, forest_ini + 1 + i] = XYZ[1, forest_end + i];
                    XYZ[2, forest_ini + 1 + i] = XYZ[2, forest_end + i];
                    XYZ[3, forest_ini + 1 + i] = XYZ[3, forest_end + i];
                }
                j = j - (forest_end - forest_ini - 1);
            }
            //Проверка XYZ[0, i]-XYZ[0, i-1]
            for (int i = 1; i < j; i++)
            {
                // Forces each distance to lie at least 0.02 beyond the previous one. Because it
                // compares against already corrected values, the shift cascades: 5.00, 5.01, 5.015
                // become 5.00, 5.02, 5.04.
                if (XYZ[0, i] - XYZ[0, i - 1] < 0.02)
                {
                    XYZ[0, i] = XYZ[0, i - 1] + 0.02;
                }
            }


            // j now passes the number of kept points; dummy and the fixed atmospheric constants
            // above go straight to the solver.
            N2000(ref ddif[0], ref j, ref XYZ[0, 0], ref ns, ref nr, ref z0, ref zu, ref u, ref su, ref t0, ref dtdz, ref sdtdz, ref cv2, ref ct2, ref rh, ref nscat, ref xzcat[0], ref dummy);
            double[] newDifOctave = new double[27];
            for (int i = 0; i < 27; i++)
            {
                // Converts each band level to a linear energy factor: -6 gives about 0.251, and 0
                // gives 1.
                newDifOctave[i] = System.Math.Pow(10, ddif[i] / 10);
            }
            return newDifOctave;
        }

        /// <summary>
        /// Calculates the air attenuation.
        /// </summary>
        /// <param name="Temp">Temperature [Celsium]</param>
        /// <param name="RH">Relative humidity [%]</param>
        /// <param name="Dist">Distance</param>
        /// <returns>Attenuation due to air absorption</returns>
        public static double[] AirAbs(double Temp, double RH, double Dist)
        {
            double[] ddif = new double[27];
            for (int i = 0; i < 27; i++)
            {
                // Band frequencies are 10^((i+14)/10), running from about 25.1 Hz at i=0 to 10000
                // Hz at i=26, one per third-octave step.
                double F = System.Math.Pow(10, ((i + 14) / 10.0));
                ddif[i] = AirAtt(Dist, Temp, RH, F);
            }
            return ddif;
        }

        /// <summary>
        /// Absorption over distance D at one frequency. Pressure p is fixed at 1.0. Temperature is
        /// converted to kelvin and scaled by 293.15. hum comes from RH and a temperature-dependent
        /// saturation term, and frO and frN are the two relaxation terms in the attenuation sum.
        /// </summary>
        private static double AirAtt(double D, double T, double RH, double f)
        {
            double p = 1.0;
            double t = T + 273.15;
            double TEMP = t / 293.15;
            double hum = (RH / (p)) * System.Math.Pow(10, (-6.8346 * System.Math.Pow((273.16 / t), 1.261) + 4.6151));
            double frO = (p / System.Math.Sqrt(TEMP)) * (9.0 + 280.0 * hum * System.Math.Exp(-4.17 * (System.Math.Pow((1.0 / TEMP), (1.0 / 3.0)) - 1.0)));
            double frN = p * (24.0 + 40400.0 * hum * (hum + 0.02) / (hum + 0.391));

            double dAir = D * 8.686 * f * f * ((1.84E-11 / (p) * System.Math.Sqrt(TEMP))
                                    + System.Math.Pow(TEMP, (-2.5)) * (1.275E-2 * System.Math.Exp(-2239.1 / t) / (frN + (f * f / frN))
                                                                          + 0.1068 * System.Math.Exp(-3352 / t) / (frO + (f * f / frO))));
            // The raw value is capped at 300, then scaled by (1.0053255 - 0.00122622*dAir)^1.6 and
            // negated. That factor is about 1.0085 at 0 and about 0.487 at the cap, so the result
            // never falls below about -146.
            if (dAir > 300)
            {
                dAir = 300;
            }
            return -dAir * System.Math.Pow(1.0053255 - 0.00122622 * dAir, 1.6);
        }
    }
}
