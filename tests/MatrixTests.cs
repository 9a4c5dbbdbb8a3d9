using System;
using ExtMath;
using Xunit;

namespace InputCurve.Tests
{
  public class MatrixTests
  {
    static Matrix M(int rows, int cols, params double[] values)
    {
      Matrix m = new Matrix(rows, cols);
      for (int i = 0; i < values.Length; i++)
        m[i / cols, i % cols] = values[i];
      return m;
    }

    [Fact]
    public void DetFlipsSignOnRowSwapAndIsZeroWhenSingular()
    {
      Assert.Equal(-1.0, M(2, 2, 0, 1, 1, 0).Det(), 12);
      Assert.Equal(-5.0, M(2, 2, 1, 2, 3, 1).Det(), 12);
      Assert.Equal(0.0, M(2, 2, 1, 2, 2, 4).Det());
    }
  }
}
