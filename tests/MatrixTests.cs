/*
 * Checks the Matrix type from ExtMath against hand-computed values: operators, equality, solving,
 * inversion, determinant, cofactors, norms and shape tests. M fills a matrix row by row from a
 * flat list, and Near compares through the norm of the difference, since elimination leaves small
 * rounding errors.
 */
using System;
using ExtMath;
using Xunit;

namespace InputCurve.Tests
{
  public class MatrixTests
  {
    /// <summary>
    /// Values fill row-major: index i goes to row i / cols, column i % cols.
    /// </summary>
    static Matrix M(int rows, int cols, params double[] values)
    {
      Matrix m = new Matrix(rows, cols);
      for (int i = 0; i < values.Length; i++)
        m[i / cols, i % cols] = values[i];
      return m;
    }

    static void Near(Matrix expected, Matrix actual)
    {
      // 1e-9 allows for round-off; on failure the message shows both matrices through ToString.
      Assert.True((expected - actual).Norm() < 1e-9, expected + " <> " + actual);
    }

    [Fact]
    public void ArithmeticOperatorsEqualityAndToString()
    {
      Matrix a = M(2, 2, 1, 2, 3, 4), b = M(2, 2, 5, 6, 7, 8);
      Assert.Equal("((1,2),(3,4))", a.ToString());
      Assert.True(a + b == M(2, 2, 6, 8, 10, 12));
      Assert.True(b - a == M(2, 2, 4, 4, 4, 4));
      Assert.True(-a == M(2, 2, -1, -2, -3, -4));
      Assert.True(a * 2 == M(2, 2, 2, 4, 6, 8) && 2 * a == a * 2);
      Assert.True(a / 2 == M(2, 2, 0.5, 1, 1.5, 2));
      // First entry: 1·5 + 2·7 = 19.
      Assert.True(a * b == M(2, 2, 19, 22, 43, 50));
      // ~ transposes: the 2×3 becomes a 3×2.
      Assert.True(~M(2, 3, 1, 2, 3, 4, 5, 6) == M(3, 2, 1, 4, 2, 5, 3, 6));
      Assert.True(a != b && a.Equals(M(2, 2, 1, 2, 3, 4)) && !a.Equals(b) && !a.Equals(null));
      // Size mismatches throw ArrayTypeMismatchException; a product needs a's columns to match the
      // other's rows.
      Assert.Throws<ArrayTypeMismatchException>(() => a + M(2, 3));
      Assert.Throws<ArrayTypeMismatchException>(() => a - M(3, 2));
      Assert.Throws<ArrayTypeMismatchException>(() => a * M(3, 2));
    }

    [Fact]
    public void EqualityOfDifferentSizesIsFalse()
    {
      // Different sizes compare unequal instead of throwing, and a null matrix compares equal only
      // to null.
      Assert.False(M(1, 2) == M(2, 1));
      Assert.True(M(1, 2) != M(1, 3));
      Assert.False(M(2, 2).Equals(M(2, 3)));
      Matrix none = null;
      Assert.True(M(1, 1) != none && !(none == M(1, 1)) && none == null);
    }

    [Fact]
    public void SolvePivotsForSeveralRightHandSides()
    {
      // a[0,0] is zero, so elimination must swap rows; x has two columns, solved at once.
      Matrix a = M(3, 3, 0, 2, 1, 1, 1, 1, 2, 1, 3);
      Matrix x = M(3, 2, 1, -1, 2, 0, 3, 4);
      Near(x, a.Solve(a * x));
    }

    [Fact]
    public void SolveRejectsSingularNonSquareAndWrongRightHandSide()
    {
      Assert.Equal("Singular matrix.", Assert.Throws<Exception>(() => M(2, 2, 1, 2, 2, 4).Solve(M(2, 1, 1, 1))).Message);
      Assert.Throws<ArrayTypeMismatchException>(() => M(2, 3).Solve(M(2, 1)));
      Assert.Throws<ArrayTypeMismatchException>(() => M(2, 2, 1, 0, 0, 1).Solve(M(3, 1)));
    }

    [Fact]
    public void InverseInPlaceOnACopyAndByDivision()
    {
      Matrix m = M(3, 3, 1, 2, 3, 0, 1, 4, 5, 6, 0);
      Matrix inverse = M(3, 3, -24, 18, 5, 20, -15, -4, -5, 4, 1);
      // ! returns the inverse as a new matrix and leaves m unchanged, while Inv replaces m in
      // place.
      Near(inverse, !m);
      Assert.True(m == M(3, 3, 1, 2, 3, 0, 1, 4, 5, 6, 0));
      // A scalar divided by a matrix is that scalar times the inverse.
      Near(inverse * 2, 2 / m);
      Matrix unit = new Matrix(3, 3);
      unit.SetUnit();
      Near(unit, m / m);
      m.Inv();
      Near(inverse, m);
      // The zero diagonal needs a row swap; this permutation is its own inverse.
      Near(M(2, 2, 0, 1, 1, 0), !M(2, 2, 0, 1, 1, 0));
    }

    [Fact]
    public void InverseRejectsSingularAndNonSquare()
    {
      Matrix singular = M(2, 2, 1, 2, 2, 4);
      Assert.Equal("Inversion of a singular matrix.", Assert.Throws<Exception>(() => singular.Inv()).Message);
      Assert.Throws<ArrayTypeMismatchException>(() => M(2, 3).Inv());
      Assert.Throws<ArrayTypeMismatchException>(() => 1 / M(3, 2));
    }

    [Fact]
    public void DetFlipsSignOnRowSwapAndIsZeroWhenSingular()
    {
      // One row swap turns the unit matrix's determinant 1 into -1.
      Assert.Equal(-1.0, M(2, 2, 0, 1, 1, 0).Det(), 12);
      // 1·1 - 2·3 = -5.
      Assert.Equal(-5.0, M(2, 2, 1, 2, 3, 1).Det(), 12);
      Assert.Equal(0.0, M(2, 2, 1, 2, 2, 4).Det());
    }

    [Fact]
    public void CofactAdjNormAndCond()
    {
      Matrix m = M(2, 2, 2, 1, 1, 3);
      // The cofactor at (0, 1) is (-1)^(0+1) times the minor 1.
      Assert.Equal(-1.0, m.Cofact(0, 1), 12);
      Near(M(2, 2, 3, -1, -1, 2), m.Adj());
      // The norm is Frobenius: √(4 + 1 + 1 + 9) = √15.
      Assert.Equal(Math.Sqrt(15), m.Norm(), 12);
      // Cond matches norm(m) · norm(inverse): the inverse is Adj / 5, of norm √15 / 5, so the
      // product is 15 / 5 = 3.
      Assert.Equal(3.0, m.Cond(), 9);
      // A 1×1 matrix's only cofactor is 1.
      Assert.Equal(1.0, M(1, 1, 7).Cofact(0, 0));
    }

    [Fact]
    public void ShapeChecksAndSetters()
    {
      Matrix m = M(2, 2, 1, 2, 2, 3);
      Assert.True(m.IsSquare && m.IsSymmetric && !m.IsSingular && !m.IsDiagonal);
      Assert.True(M(2, 2, 0, 2, -2, 0).IsSkewSymmetric && !m.IsSkewSymmetric);
      Assert.True(M(2, 2, 1, 2, 0, 3).IsUpperTriangular && !M(2, 2, 1, 2, 0, 3).IsLowerTriangular);
      Assert.True(M(2, 2, 1, 0, 2, 3).IsLowerTriangular && M(2, 2, 1, 2, 2, 4).IsSingular);
      Assert.True(M(2, 2, 3, 0, 0, 3).IsScalar && !M(2, 2, 3, 0, 0, 4).IsScalar);
      // A non-square matrix is reported as neither singular nor diagonal.
      Assert.False(M(2, 3).IsSquare || M(2, 3).IsSingular || M(2, 3).IsDiagonal);
      m.SetUnit();
      Assert.True(m.IsUnit && m.IsDiagonal && !m.IsNull);
      m.SetNull();
      Assert.True(m.IsNull && !m.IsUnit);
    }
  }
}
