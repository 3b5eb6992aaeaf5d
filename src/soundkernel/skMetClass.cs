/*
 * Holds weather parameters and a 24 by 53 weight table, with every weight set to 1 on
 * construction.
 */
namespace SoundKernel
{
    public class skMetClass
    {
        public float VSpeed0;
        public float VSpeed1;
        public float VHigh;
        public float VDir;
        public float TGrad;
        public float Turb;
        public float Temp;
        public float RH;
        public float Press;
        public float[,] MetWeights = new float[24, 53];

        public skMetClass()
        {
            // GetUpperBound gives the last index, so the loops use <= to reach it.
            for (int dirIndex = 0; dirIndex <= MetWeights.GetUpperBound(0); dirIndex++)
            {
                for (int speedindex = 0; speedindex <= MetWeights.GetUpperBound(1); speedindex++)
                    MetWeights[dirIndex, speedindex] = 1f;
            }
        }
    }
}
