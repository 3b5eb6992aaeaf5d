/*
 * Stand-in for the native solver ProP2P.dll (N2000), which cannot be had here.
 * It models screening only: where profile points stand above the line of sight
 * from the source to the receiver, the largest path difference over them gives
 * Maekawa's 10 lg(3 + 20 N), N = 2 delta / lambda, capped at 20 dB; 0 dB where
 * the line of sight is clear. Wind, temperature gradients, turbulence, ground
 * impedance, roughness and forest scattering are accepted and not modelled.
 */
#include <math.h>

#define NCOL 1000 /* row length of the profile array double[15, 1000] */

void N2000(double *dl, int *nxz, double *xz, double *hsv, double *hrv, double *z0, double *zu,
           double *u, double *su, double *t0, double *dtdz, double *sdtdz, double *cv2, double *ct2,
           double *rh, int *nscat, double *xzcat, int *dummy)
{
    int n = *nxz;
    double xs = xz[0], zs = xz[NCOL] + *hsv;
    double xr = xz[n - 1], zr = xz[NCOL + n - 1] + *hrv;
    double direct = hypot(xr - xs, zr - zs);
    double delta = 0;
    for (int i = 1; i < n - 1; i++)
    {
        double x = xz[i], z = xz[NCOL + i];
        if (xr != xs && z > zs + (zr - zs) * (x - xs) / (xr - xs))
        {
            double d = hypot(x - xs, z - zs) + hypot(xr - x, zr - z) - direct;
            if (d > delta) delta = d;
        }
    }
    double c = 331.3 * sqrt(1 + *t0 / 273.15);
    for (int k = 0; k < 27; k++)
    {
        double f = pow(10, (k + 14) / 10.0);
        double a = delta > 0 ? 10 * log10(3 + 20 * 2 * delta * f / c) : 0;
        dl[k] = -(a > 20 ? 20 : a);
    }
}
