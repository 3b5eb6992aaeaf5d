using System;
using SoundKernel;

// One point source south of the default road, screen and building, and a 10 x 10 receiver grid.
skKernel kernel = new skKernel();
skSource source = new skSource();
source.x0 = 0;
source.y0 = -200;
kernel.SoundSources.Clear();
kernel.SoundSources.Add(source);

skReciever grid = (skReciever)kernel.SoundRecievers[0];
grid.x1 = -50;
grid.y1 = -100;
grid.nu = 10;
grid.nv = 10;
grid.du = 10;
grid.dv = 20;

skMetClass met = (skMetClass)kernel.MetClasses[0];
met.Temp = 15;
met.RH = 70;

kernel.Calculate(skKernel.enCalcControl.start, 0.1);
while (kernel.RunStatus != skKernel.enRunStatus.finished)
{
    kernel.Calculate(skKernel.enCalcControl.proceed, 0.1);
}

// Transfer in dB, one line per grid row (y), columns in x
skTransFunc tf = (skTransFunc)grid.TransFuncs[0];
for (int j = tf.numJ - 1; j >= 0; j--)
{
    Console.Write($"y = {grid.y1 + (tf.J1 + j) * grid.dv,5}:");
    for (int i = 0; i < tf.numI; i++)
    {
        Console.Write($" {10 * Math.Log10(tf.Contrib[i, j, 0, 0]),6:F1}");
    }
    Console.WriteLine();
}
Console.WriteLine($"x from {grid.x1} by {grid.du}; done {kernel.ppDone} of {kernel.ppTarget} at {kernel.ppSpeed:F0} per second, {kernel.RunStatus}");
