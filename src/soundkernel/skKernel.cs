/*
 * Computes sound transfer contributions from source points to receiver grid cells in resumable
 * time slices. Calculate starts, continues or stops a run. RunTilTimeout calls RunNextCalc until
 * its time budget runs out or the run finishes. RunNextCalc moves through six nested loops
 * (receiver, transfer function, grid line, grid column, source point, meteorological class) whose
 * state lives in the idx*, num* and ist* fields, so each call does at most one RunPointToPoint
 * step. Results add up in each transfer function's Contrib array, while ppDone, ppTarget and
 * ppSpeed report progress.
 */
using System;
using System.Collections;

namespace SoundKernel
{
    public class skKernel
    {
        public enum enCalcControl { start = 1, proceed = 2, stop = 3 };
        public enum enLoopStatus { ready = 1, looping = 2, finished = 3 };
        public enum enRunStatus { ready = 0, running = 1, finished = 2, saved = 3, reported = 4 };

        /// <summary>
        /// Capacity of SourcePoints. DescreteSourcePoints writes one entry per vertex of a source,
        /// so a source's nv must not exceed this.
        /// </summary>
        private int dsMax = 1000;  // max number of decsrete source points

        /// <summary>
        /// Band tables are filled by the constructor. FreqMask[b] set to true drops band b from the
        /// sum in RunPointToPoint.
        /// </summary>
        public int numFreq = 27;
        public float[] Freq;
        public float[] FreqIdx;
        public bool[] FreqMask;

        public ArrayList MetClasses = new ArrayList();
        public ArrayList SoundSources = new ArrayList();
        public ArrayList SoundRecievers = new ArrayList();
        public skTopography TOPO = new skTopography();

        public enRunStatus RunStatus;

        /// <summary>
        /// Current position of each nested loop: R receiver, C transfer function of that receiver,
        /// Ci and Cj line and column inside the transfer function's block, S source point, M
        /// meteorological class.
        /// </summary>
        public int idxR;
        public int idxC;
        public int idxCi;
        public int idxCj;
        public int idxS;
        public int idxM;

        /// <summary>
        /// Loop bounds, each read again when its loop restarts. numM is set once per run by
        /// InitCalculation.
        /// </summary>
        public int numR;
        public int numC;
        public int numCi;
        public int numCj;
        public int numS;
        public int numM;

        /// <summary>
        /// Progress figures kept by RunTilTimeout: steps done, estimated total steps, and smoothed
        /// steps per second.
        /// </summary>
        public int ppDone;
        public int ppTarget;
        public double ppSpeed;

        /// <summary>
        /// Loop states. Ready means the loop initialises on the next RunNextCalc call, and looping
        /// means it is active. Finished means it ran past its bound; every level except istR is set
        /// back to ready at the end of the same call.
        /// </summary>
        public enLoopStatus istR = enLoopStatus.ready;
        public enLoopStatus istC = enLoopStatus.ready;
        public enLoopStatus istCi = enLoopStatus.ready;
        public enLoopStatus istCj = enLoopStatus.ready;
        public enLoopStatus istS = enLoopStatus.ready;
        public enLoopStatus istM = enLoopStatus.ready;

        private int numDS;
        private typDescreteSources[] SourcePoints;

        /// <summary>
        /// MetMask[a] set to true skips class a. InitCalculation and SetMetClassMask both leave
        /// every entry false.
        /// </summary>
        public bool[] MetMask;

        //*****************************************************************************
        //***                                                                       ***
        //***                            Construction                               ***
        //***                                                                       ***
        //*****************************************************************************

        public skKernel()
        {
            // 27 bands with index 14 to 40 and value 10^(index/10), so each band is 10^0.1 ≈ 1.26
            // times the one before. Index 14 gives about 25.1, 30 gives 1000 and 40 gives 10000.
            numFreq = 27;
            FreqIdx = new float[numFreq];
            Freq = new float[numFreq];
            FreqMask = new bool[numFreq];
            for (int a = 0; a < numFreq; a++)
            {
                FreqIdx[a] = a + 14;
                Freq[a] = (float)Math.Pow(10, (a + 14) / 10.0);
                FreqMask[a] = false;
            }

            // Each source-point slot gets its own per-band correction array here, so
            // DescreteSourcePoints only overwrites values.
            SourcePoints = new typDescreteSources[dsMax];
            for (int a = 0; a < dsMax; a++)
            {
                SourcePoints[a].Correction = new float[numFreq];
            }
            // Default model: one meteorological class, 100 sources and one receiver.
            MetClasses.Add(new skMetClass());

            for (int a = 0; a < 100; a++)
            {
                SoundSources.Add(new skSource());
            }
            SoundRecievers.Add(new skReciever());
        }

        //*****************************************************************************
        //***                                                                       ***
        //***                             CORE FUNCTION                             ***
        //***                                                                       ***
        //*****************************************************************************



        #region Calculate
        public void Calculate(enCalcControl CalcControl, double TmoSek)
        {
            // Start sets every loop state to ready, so the next RunNextCalc call runs
            // InitCalculation and InitReciever again, which clears earlier transfer functions.
            // Proceed continues only a running calculation. Stop sets RunStatus to ready, and
            // after that proceed does nothing until a new start.
            switch (CalcControl)
            {
                case enCalcControl.start:
                    istR = enLoopStatus.ready;
                    istC = enLoopStatus.ready;
                    istCi = enLoopStatus.ready;
                    istCj = enLoopStatus.ready;
                    istS = enLoopStatus.ready;
                    istM = enLoopStatus.ready;
                    RunStatus = enRunStatus.running;
                    // ppDone at 0 makes RunTilTimeout seed ppSpeed and compute ppTarget at the end
                    // of this first slice.
                    ppDone = 0;
                    RunTilTimeout(TmoSek);
                    break;
                case enCalcControl.proceed:
                    if (RunStatus == enRunStatus.running)
                    {
                        RunTilTimeout(TmoSek);
                    }
                    break;
                case enCalcControl.stop:
                    RunStatus = enRunStatus.ready;
                    break;
            }
        }
        #endregion

        #region RunTilTimeout
        private void RunTilTimeout(double TmoSek)
        {
            // n counts the RunPointToPoint steps done in this slice.
            int n = 0;

            long dt1 = DateTime.Now.Ticks;

            // Deadline in 100 ns ticks; a TmoSek of 0.5 adds 5,000,000 ticks. With a TmoSek of 0
            // or less, no RunNextCalc call runs.
            long tmo = dt1 + (long)(TmoSek * TimeSpan.TicksPerSecond);

            while (DateTime.Now.Ticks < tmo)
            {
                n = n + RunNextCalc();
                // Any status from finished upward ends the slice early.
                if (RunStatus >= enRunStatus.finished)
                {
                    break;
                }
            }

            long dt2 = DateTime.Now.Ticks;

            // The extra tick keeps sec above zero, so computing rate never divides by zero.
            double ticks = (dt2 - dt1 + 1);
            double sec = ticks / TimeSpan.TicksPerSecond;
            double rate = n / sec;

            // On the first slice the average is seeded with the current rate, so the blend below
            // leaves it at exactly that rate.
            if (ppDone == 0)
            {
                ppSpeed = rate;
            }

            // Exponential smoothing with weight 0.1 on the new slice. An average of 1000 followed
            // by a slice at 2000 steps per second gives 1100.
            ppSpeed = (ppSpeed * 0.9) + (rate * 0.1);

            if (ppDone == 0)
            {
                // This is only an estimate. numCi, numCj and numS describe the block and source
                // being processed at the end of the first slice, not the whole run.
                ppTarget = numR * numC * numCi * numCj * numS * numM;
            }
            ppDone = ppDone + n;
            // On finish the target snaps to the real count. While running, it is pushed just above
            // ppDone whenever the estimate is passed, so ppDone/ppTarget stays below 1 until the
            // end.
            if (RunStatus >= enRunStatus.finished)
            {
                ppTarget = ppDone;
            }
            else if (ppDone > ppTarget)
            {
                ppTarget = ppDone + 1;
            }
        }
        #endregion

        #region RunNextCalc
        /// <summary>
        /// Advances the nested loops by one position and, when every level is looping, performs one
        /// step; returns 1 for a step and 0 otherwise. Ready levels are initialised outer first.
        /// Advancing works inner first: a level that runs out bumps the next outer index and
        /// cascades upward. Finished levels return to ready, so the next call sets them up again
        /// using the new outer indices.
        /// </summary>
        private int RunNextCalc()
        {
            int n = 0;

            if (RunStatus == enRunStatus.finished)
            {
                return n;
            }

            #region reciever
            if (istR == enLoopStatus.ready)
            {
                // InitCalculation runs only here, once per run, so numM and MetMask stay fixed for
                // the whole run.
                InitCalculation();
                idxR = 0;
                numR = SoundRecievers.Count;
                istR = enLoopStatus.looping;
            }
            #endregion

            #region transfer function
            if (istC == enLoopStatus.ready)
            {
                // Rebuilds this receiver's transfer functions from scratch, so any earlier results
                // stored on it are discarded.
                InitReciever(idxR);
                idxC = 0;
                skReciever t = (skReciever)SoundRecievers[idxR];
                numC = t.TransFuncs.Count;
                istC = enLoopStatus.looping;
            }
            #endregion

            #region function lines
            if (istCi == enLoopStatus.ready)
            {
                idxCi = 0;
                skTransFunc tf = (skTransFunc)((skReciever)SoundRecievers[idxR]).TransFuncs[idxC];
                numCi = tf.numI;
                istCi = enLoopStatus.looping;
            }
            #endregion

            #region function columns
            if (istCj == enLoopStatus.ready)
            {
                idxCj = 0;
                skTransFunc tf = (skTransFunc)((skReciever)SoundRecievers[idxR]).TransFuncs[idxC];
                numCj = tf.numJ;
                istCj = enLoopStatus.looping;
            }
            #endregion

            #region source points
            if (istS == enLoopStatus.ready)
            {
                // Source points are rebuilt each time this loop restarts, so they always belong to
                // the source of transfer function idxC.
                DescreteSourcePoints();
                idxS = 0;
                numS = numDS;
                istS = enLoopStatus.looping;
            }
            #endregion

            #region meteorology
            if (istM == enLoopStatus.ready)
            {
                SetMetClassMask();
                // Starting at -1 lets the search below begin with class 0.
                idxM = -1;
                istM = enLoopStatus.looping;
            }

            // Finds the next unmasked class after idxM; if there is none, f1 stays numM and the
            // source-point index advances. With numM at 2 and no mask, successive calls give idxM
            // 0 (step), 1 (step), then 2, which bumps idxS without a step. The next call restarts
            // at class 0 for the new source point.
            int f1 = numM;
            for (int a = idxM + 1; a < numM; a++)
            {
                if (MetMask[a] == false)
                {
                    f1 = a;
                    break;
                }
            }
            idxM = f1;
            if (idxM >= numM)
            {
                idxS++;
                istM = enLoopStatus.finished;
            }
            #endregion

            #region source points
            // Each level that passes its bound bumps the next outer index and marks itself
            // finished. These checks run in one pass, so a single call can close several levels.
            if (idxS >= numS)
            {
                idxCj++;
                istS = enLoopStatus.finished;
            }
            #endregion

            #region function columns
            if (idxCj >= numCj)
            {
                idxCi++;
                istCj = enLoopStatus.finished;
            }
            #endregion

            #region function lines
            if (idxCi >= numCi)
            {
                idxC++;
                istCi = enLoopStatus.finished;
            }
            #endregion          

            #region transfer function
            if (idxC >= numC)
            {
                idxR++;
                istC = enLoopStatus.finished;
            }
            #endregion

            #region reciever
            if (idxR >= numR)
            {
                istR = enLoopStatus.finished;
            }

            // A step happens only when no level finished in this call, which keeps every index
            // RunPointToPoint reads within its bound.
            if (istR == enLoopStatus.looping && istC == enLoopStatus.looping && istCi == enLoopStatus.looping && istCj == enLoopStatus.looping && istS == enLoopStatus.looping && istM == enLoopStatus.looping)
            {

                RunPointToPoint();
                n++;
            }
            #endregion

            #region finish some loops
            // istR is not reset here. Once it finishes, RunStatus moves to finished and later
            // calls return 0 at once.
            if (istM == enLoopStatus.finished)
            {
                istM = enLoopStatus.ready;
            }
            if (istS == enLoopStatus.finished)
            {
                istS = enLoopStatus.ready;
            }
            if (istCj == enLoopStatus.finished)
            {
                istCj = enLoopStatus.ready;
            }
            if (istCi == enLoopStatus.finished)
            {
                istCi = enLoopStatus.ready;
            }
            if (istC == enLoopStatus.finished)
            {
                istC = enLoopStatus.ready;
            }
            #endregion

            #region finish top loop
            if (istR == enLoopStatus.finished && RunStatus == enRunStatus.running)
            {
                RunStatus = enRunStatus.finished;
            }
            #endregion

            return n;
        }
        #endregion

        //*****************************************************************************
        //***                                                                       ***
        //***                             SOME STUFF                                ***
        //***                                                                       ***
        //*****************************************************************************

        #region InitCalculation
        private void InitCalculation()
        {
            // Every class is enabled at the start of a run.
            numM = MetClasses.Count;
            MetMask = new bool[numM];
            for (int a = 0; a < numM; a++)
            {
                MetMask[a] = false;
            }
        }
        #endregion

        #region InitReciever
        /// <summary>
        /// Splits the receiver's nu × nv point grid into blocks. It then creates one zeroed
        /// transfer function per block and per source, so numC becomes the number of blocks times
        /// SoundSources.Count.
        /// </summary>
        private void InitReciever(int idx)
        {
            skReciever rt = (skReciever)SoundRecievers[idx];
            int nspecSnd = rt.numUnits;
            int nspecRcv = rt.numDetail;

            rt.TransFuncs.Clear();

            int kI = 0;
            int kJ = 0;

            // Block size is a tenth of the grid size but at least 10 points. nu of 250 gives di 25
            // and 10 blocks; nu of 35 gives di 10 and blocks starting at 0, 10, 20 and 30.
            int di = rt.nu / 10;
            if (di < 10)
            {
                di = 10;
            }
            int dj = rt.nv / 10;
            if (dj < 10)
            {
                dj = 10;
            }

            for (int i = 0; i < rt.nu; i = i + di)
            {
                kI = di;
                // The last block is clipped to the points left over; for nu of 35 it gets kI 5.
                if ((rt.nu - i) < di)
                {
                    kI = rt.nu - i;
                }
                for (int j = 0; j < rt.nv; j = j + dj)
                {
                    kJ = dj;
                    if ((rt.nv - j) < dj)
                    {
                        kJ = rt.nv - j;
                    }
                    for (int k = 0; k < SoundSources.Count; k++)
                    {
                        skTransFunc tf = new skTransFunc(nspecSnd, nspecRcv);
                        rt.TransFuncs.Add(tf);
                        tf.SourceIndex = k;
                        tf.I1 = i;
                        tf.numI = kI;
                        tf.J1 = j;
                        tf.numJ = kJ;
                        tf.minX = -1000;
                        tf.minY = -1000;
                        tf.maxX = 1000;
                        tf.maxY = 1000;
                        // Indexed as [line in block, column in block, unit, detail];
                        // RunPointToPoint adds into it.
                        tf.Contrib = new float[kI, kJ, nspecSnd, nspecRcv];
                        for (int a = 0; a < kI; a++)
                        {
                            for (int b = 0; b < kJ; b++)
                            {
                                for (int c = 0; c < nspecSnd; c++)
                                {
                                    for (int d = 0; d < nspecRcv; d++)
                                    {
                                        tf.Contrib[a, b, c, d] = 0;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region DescreteSourcePoints
        /// <summary>
        /// Turns each vertex of the current transfer function's source into a point source. The
        /// position is the source origin plus the vertex offset, the height comes from h, and all
        /// corrections are zero. Every point carries an equal share 1/nv, for example 0.25 with
        /// four vertices.
        /// </summary>
        private void DescreteSourcePoints()
        {
            skTransFunc tf = (skTransFunc)((skReciever)SoundRecievers[idxR]).TransFuncs[idxC];
            skSource src = (skSource)SoundSources[tf.SourceIndex];
            numDS = src.nv;
            for (int a = 0; a < numDS; a++)
            {
                SourcePoints[a].kx = src.x0 + src.pGon[a, 0];
                SourcePoints[a].ky = src.y0 + src.pGon[a, 1];
                SourcePoints[a].kz = src.h[a];
                SourcePoints[a].SourceIndex = tf.SourceIndex;
                for (int b = 0; b < numFreq; b++)
                {
                    SourcePoints[a].Correction[b] = 0;
                }
                SourcePoints[a].Fraction = 1f / numDS;
            }
        }
        #endregion

        #region SetMetClassMask
        /// <summary>
        /// Called at each restart of the meteorology loop; it clears the mask so every class is
        /// used for the new source point.
        /// </summary>
        private void SetMetClassMask()
        {
            for (int a = 0; a < numM; a++)
            {
                MetMask[a] = false;
            }
        }
        #endregion

        #region RunPointToPoint
        /// <summary>
        /// Computes one source-point-to-receiver-point contribution for class idxM and adds it to
        /// the current grid cell of transfer function idxC.
        /// </summary>
        private void RunPointToPoint()
        {
            skReciever rt = (skReciever)SoundRecievers[idxR];
            skTransFunc tf = (skTransFunc)rt.TransFuncs[idxC];
            skMetClass met = (skMetClass)MetClasses[idxM];
            typDescreteSources sp = SourcePoints[idxS];
            // Receiver point: grid origin plus the block start and the offset inside the block,
            // multiplied by the grid spacing.
            double x = rt.x1 + (tf.I1 + idxCi) * rt.du;
            double y = rt.y1 + (tf.J1 + idxCj) * rt.dv;

            // The terrain profile from source point to receiver point gets this class's weather
            // values before N2kR evaluates it per band.
            typTerrSection sct = TOPO.BuildSection(sp.kx, sp.ky, x, y);
            sct.Temp = met.Temp;
            sct.RH = met.RH;
            sct.TempGrad = met.TGrad;
            sct.Wind = met.VSpeed0;
            // Three-dimensional slant distance, including the height difference between source
            // point and receiver.
            double r = Math.Sqrt((x - sp.kx) * (x - sp.kx) + (y - sp.ky) * (y - sp.ky) + (rt.h - sp.kz) * (rt.h - sp.kz));
            double[] dif = skProp.N2kR(sct, sp.kz, rt.h, false, 0);
            double[] air = skProp.AirAbs(met.Temp, met.RH, r);

            double e = 0;
            for (int b = 0; b < numFreq; b++)
            {
                if (!FreqMask[b])
                {
                    // air and Correction are added as decibel values and turned into a power
                    // factor 10^(dB/10), which scales the band's dif value; -3 gives about 0.5.
                    e = e + dif[b] * Math.Pow(10, (air[b] + sp.Correction[b]) / 10);
                }
            }
            // Applies the source point's share and spreads it over a sphere; at r of 10 the
            // divisor is 4π·100 ≈ 1257.
            e = e * sp.Fraction / (4 * Math.PI * r * r);
            // The same value is added to every unit and detail slot of the cell.
            for (int u = 0; u < rt.numUnits; u++)
            {
                for (int d = 0; d < rt.numDetail; d++)
                {
                    tf.Contrib[idxCi, idxCj, u, d] += (float)e;
                }
            }
        }
        #endregion
    }
}
