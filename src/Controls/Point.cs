namespace MivaLia.Controls
{
    /// <summary>
    /// Delaunator copies X and Y when constructed; later changes do not retriangulate.
    /// </summary>
    public class Point : IPoint
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }
    }
}
