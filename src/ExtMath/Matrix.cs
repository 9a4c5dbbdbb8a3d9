/*
 * Holds a dense matrix of doubles that COM clients reach through IMatrix, with arithmetic
 * operators, Gaussian elimination routines and shape tests. Values live in a two-dimensional array
 * whose size is set at construction and mirrored in the row and column counts. Arithmetic
 * operators build new matrices and leave their operands unchanged, while SetNull, SetUnit and Inv
 * change the instance in place. Solve, Inv and Det each eliminate on their own copy and share the
 * private pivot routine, which swaps rows of that copy. Cofact builds on Det, Adj on Cofact, and
 * the inverse operator, the inverse-based divisions and Cond on Inv.
 */
using System;
using System.Runtime.InteropServices;

namespace ExtMath
{
    /// <summary>
    /// With ClassInterfaceType.None no class interface is generated, so COM clients see IMatrix as
    /// the default interface, and the fixed Guid gives the class a stable CLSID.
    /// </summary>
    [
       ClassInterface(ClassInterfaceType.None),
       ComDefaultInterface(typeof(IMatrix)),
       Guid("5F47F293-15AB-33FF-837E-F74E00FF2261")
    ]
    public class Matrix : IMatrix
    {
        /// <summary>
        /// Indexed [row, col]; its bounds always match m_rows and m_cols, because every constructor
        /// sets all three together and no member reassigns the array.
        /// </summary>
        private double[,] m_val;

        private int m_rows;
        private int m_cols;

        /// <summary>
        /// A new double array starts with every element zero, so this gives a 3 by 3 zero matrix.
        /// </summary>
        public Matrix()
        {
            m_val = new double[3, 3];
            m_rows = 3;
            m_cols = 3;

        }

        public Matrix(int rows, int cols)
        {
            m_val = new double[rows, cols];
            m_rows = rows;
            m_cols = cols;

        }


        /// <summary>
        /// Clone copies the array of doubles, so later writes to either matrix leave the other
        /// unchanged; operator ! relies on this.
        /// </summary>
        public Matrix(Matrix m)
        {
            m_val = (double[,])m.m_val.Clone();
            m_rows = m.m_rows;
            m_cols = m.m_cols;
        }

        public int Rows
        {
            get { return m_rows; }
        }

        public int Columns
        {
            get { return m_cols; }
        }

        /// <summary>
        /// Only the upper bounds are checked here; a negative index reaches the array, which throws
        /// the same exception type.
        /// </summary>
        public double this[int row, int col]
        {
            get
            {
                if (row >= m_rows) throw new IndexOutOfRangeException("Row index out of range.");
                if (col >= m_cols) throw new IndexOutOfRangeException("Column index out of range.");
                return m_val[row, col];
            }

            set
            {
                if (row >= m_rows) throw new IndexOutOfRangeException("Row index out of range.");
                if (col >= m_cols) throw new IndexOutOfRangeException("Column index out of range.");
                m_val[row, col] = value;
            }
        }

        // Negation of a matrix
        public static Matrix operator -(Matrix m)
        {
            // Builds a new matrix of the same size holding each element with its sign flipped.
            Matrix ret = new Matrix(m.m_rows, m.m_cols);

            for (int i = 0; i < m.m_rows; i++)
                for (int j = 0; j < m.m_cols; j++)
                    ret.m_val[i, j] = -m.m_val[i, j];

            return ret;
        }

        // Inverse of a matrix
        public static Matrix operator !(Matrix m)
        {
            // Inverts a copy, so m is untouched; a non-square or singular m makes Inv throw.
            Matrix ret = new Matrix(m);
            ret.Inv();
            return ret;
        }

        // Transposition of a matrix
        public static Matrix operator ~(Matrix m)
        {
            // Rows and columns swap roles, so a 2 by 3 input gives a 3 by 2 result with element
            // (i, j) moved to (j, i).
            Matrix ret = new Matrix(m.m_cols, m.m_rows);

            for (int i = 0; i < m.m_rows; i++)
                for (int j = 0; j < m.m_cols; j++)
                    ret.m_val[j, i] = m.m_val[i, j];

            return ret;
        }

        // Addition of matrices
        public static Matrix operator +(Matrix m1, Matrix m2)
        {
            // Both sizes must match exactly; every size mismatch in this class is reported as
            // ArrayTypeMismatchException.
            if (m1.m_rows != m2.m_rows || m1.m_cols != m2.m_cols)
                throw new ArrayTypeMismatchException("Inconsistent matrix sizes in addition.");

            Matrix ret = new Matrix(m1.m_rows, m1.m_cols);

            for (int i = 0; i < m1.m_rows; i++)
                for (int j = 0; j < m1.m_cols; j++)
                    ret.m_val[i, j] = m1.m_val[i, j] + m2.m_val[i, j];

            return ret;
        }

        // Subtraction of matrices
        public static Matrix operator -(Matrix m1, Matrix m2)
        {
            if (m1.m_rows != m2.m_rows || m1.m_cols != m2.m_cols)
                throw new ArrayTypeMismatchException("Inconsistent matrix sizes in subtraction.");
            Matrix ret = new Matrix(m1.m_rows, m1.m_cols);

            for (int i = 0; i < m1.m_rows; i++)
                for (int j = 0; j < m1.m_cols; j++)
                    ret.m_val[i, j] = m1.m_val[i, j] - m2.m_val[i, j];

            return ret;
        }

        // Matrix scaling (1)
        // M * n
        public static Matrix operator *(Matrix m, double n)
        {
            Matrix ret = new Matrix(m.m_rows, m.m_cols);

            for (int i = 0; i < m.m_rows; i++)
                for (int j = 0; j < m.m_cols; j++)
                    ret.m_val[i, j] = m.m_val[i, j] * n;

            return ret;
        }

        // Matrix scaling (2)
        // n * M
        public static Matrix operator *(double n, Matrix m)
        {
            // Scalar multiplication commutes, so this reuses the M * n form.
            return m * n;
        }

        // Matrix multiplication 
        public static Matrix operator *(Matrix m1, Matrix m2)
        {
            // The inner sizes must agree: a 2 by 3 times a 3 by 4 gives a 2 by 4 result, each
            // element a sum of three products.
            if (m1.m_cols != m2.m_rows)
                throw new ArrayTypeMismatchException("Inconsistent matrix sizes in multiplication.");

            Matrix ret = new Matrix(m1.m_rows, m2.m_cols);

            for (int i = 0; i < m1.m_rows; i++)
                for (int j = 0; j < m2.m_cols; j++)
                {
                    // Starts the dot product of row i of m1 and column j of m2 at zero.
                    ret.m_val[i, j] = 0.0;
                    for (int k = 0; k < m1.m_cols; k++)
                        ret.m_val[i, j] += m1.m_val[i, k] * m2.m_val[k, j];
                }

            return ret;
        }

        // Matrix division (1)
        // M / n
        public static Matrix operator /(Matrix m, double n)
        {
            // Double division never throws, so n equal to zero yields infinities or NaN instead of
            // an exception.
            Matrix ret = new Matrix(m.m_rows, m.m_cols);

            for (int i = 0; i < m.m_rows; i++)
                for (int j = 0; j < m.m_cols; j++)
                    ret.m_val[i, j] = m.m_val[i, j] / n;

            return ret;
        }

        // Matrix division (2)
        // n / M = M^(-1) * n
        public static Matrix operator /(double n, Matrix m)
        {
            // Computes M^(-1) * n; the inverse operator throws when m is non-square or singular.
            return !m * n;
        }

        // Matrix division (3)
        // M1 / M2 = M1 * M2^(-1)
        public static Matrix operator /(Matrix m1, Matrix m2)
        {
            return (m1 * !m2);
        }

        // Equal matrices
        public static bool operator ==(Matrix m1, Matrix m2)
        {
            // The casts to object compare references, so null equals only null.
            if ((object)m1 == null || (object)m2 == null)
                return (object)m1 == (object)m2;
            // Elements are compared exactly, so rounding differences make matrices unequal, and a
            // matrix holding NaN is never equal to another.
            if (m1.m_rows != m2.m_rows || m1.m_cols != m2.m_cols)
                return false;
            else
            {
                for (int i = 0; i < m1.m_rows; i++)
                    for (int j = 0; j < m1.m_cols; j++)
                        if (m1.m_val[i, j] != m2.m_val[i, j])
                            return false;
            }
            return true;
        }

        public static bool operator !=(Matrix m1, Matrix m2)
        {
            return !(m1 == m2);
        }


        /// <summary>
        /// Zeroes every element in place and keeps the size.
        /// </summary>
        public void SetNull()
        {
            for (int i = 0; i < m_rows; i++)
            {
                for (int j = 0; j < m_cols; j++)
                {
                    m_val[i, j] = 0;
                }
            }
        }

        /// <summary>
        /// Writes ones where the row index equals the column index; on a 2 by 3 matrix that sets
        /// (0,0) and (1,1) only.
        /// </summary>
        public void SetUnit()
        {
            for (int i = 0; i < m_rows; i++)
            {
                for (int j = 0; j < m_cols; j++)
                {
                    m_val[i, j] = (i == j) ? 1 : 0;
                }
            }
        }

        /// <summary>
        /// Solves this * X = v for X with one column per column of v, leaving this and v unchanged;
        /// for this = [[2,0],[0,4]] and v = [[2],[8]] the result is [[1],[2]].
        /// </summary>
        public Matrix Solve(Matrix v)
        {
            if (m_rows != m_cols)
                throw new ArrayTypeMismatchException("Trying to solve a non-square matrix.");
            if (m_cols != v.m_rows)
                throw new ArrayTypeMismatchException("Inconsistent matrices.");

            // Augmented matrix [this | v]
            Matrix T = new Matrix(m_rows, m_cols + v.m_cols);
            // Left part copies this, right part copies v, so each row operation acts on both sides
            // of the system.
            for (int i = 0; i < m_rows; i++)
            {
                for (int j = 0; j < m_cols; j++)
                    T.m_val[i, j] = m_val[i, j];
                for (int k = 0; k < v.m_cols; k++)
                    T.m_val[i, m_cols + k] = v.m_val[i, k];
            }

            // Forward elimination
            for (int k = 0; k < m_rows; k++)
            {
                // pivot moves the largest remaining entry in column k to row k; dividing the row
                // by it makes the diagonal element 1.
                if (T.pivot(k) == -1) throw new Exception("Singular matrix.");
                double sum = T.m_val[k, k];
                for (int j = k; j < T.m_cols; j++)
                    T.m_val[k, j] = T.m_val[k, j] / sum;

                for (int i = k + 1; i < m_rows; i++)
                {
                    // The multiplier is read before the row update, since the loop sets T[i, k]
                    // itself to zero.
                    sum = T.m_val[i, k];
                    for (int j = k; j < T.m_cols; j++)
                        T.m_val[i, j] = T.m_val[i, j] - sum * T.m_val[k, j];
                }
            }

            // Back substitution
            Matrix sol = new Matrix(v.m_rows, v.m_cols);
            // With ones on the diagonal and zeros below, each unknown is the right side minus the
            // already known unknowns below it, so no division is needed.
            for (int k = 0; k < v.m_cols; k++)
            {
                for (int i = m_rows - 1; i >= 0; i--)
                {
                    sol.m_val[i, k] = T.m_val[i, m_cols + k];
                    for (int j = i + 1; j < m_cols; j++)
                        sol.m_val[i, k] = sol.m_val[i, k] - T.m_val[i, j] * sol.m_val[j, k];
                }
            }

            return sol;
        }

        /// <summary>
        /// Fills the adjugate, the transposed matrix of cofactors; for [[a,b],[c,d]] the result is
        /// [[d,-b],[-c,a]].
        /// </summary>
        public Matrix Adj()
        {
            if (m_rows != m_cols)
                throw new ArrayTypeMismatchException("Adjoin of a non-square matrix.");
            Matrix ret = new Matrix(m_rows, m_cols);

            for (int i = 0; i < m_rows; i++)
                for (int j = 0; j < m_cols; j++)
                {
                    // The cofactor of (i, j) goes to (j, i), which performs the transposition.
                    ret.m_val[j, i] = Cofact(i, j);               
                }

            return ret;
        }

        /// <summary>
        /// Inverts in place by Gauss-Jordan elimination with partial pivoting and throws for a
        /// non-square or singular matrix, which is then left unchanged. Operator ! calls this on a
        /// copy, so its operand stays unchanged.
        /// </summary>
        public void Inv()
        {
            
            if (m_rows != m_cols)
                throw new ArrayTypeMismatchException("Inversion of a non-square matrix.");
            else
            {
                int k, i, j;

                // Augmented matrix [this | unit]: the row operations that reduce the left half to
                // the unit matrix turn the right half into the inverse.
                Matrix T = new Matrix(m_rows, 2 * m_cols);
                for (i = 0; i < m_rows; i++)
                {
                    for (j = 0; j < m_cols; j++)
                        T.m_val[i, j] = m_val[i, j];
                    // Each row gets a 1 in its own column of the right half, forming the unit
                    // matrix there.
                    T.m_val[i, m_cols + i] = 1;
                }

                for (k = 0; k < m_rows; k++)
                {
                    // Integer k is the rank of the pivot
                    if (T.pivot(k) == (-1)) throw new Exception("Inversion of a singular matrix.");
                    // Scaling the pivot row
                    double sum = T.m_val[k, k];
                    for (j = 0; j < T.m_cols; j++) T.m_val[k, j] = T.m_val[k, j] / sum;

                    // Zero out elements over and below the pivot.
                    for (i = 0; i < m_rows; i++)
                        if (i != k)
                        {
                            // The factor is saved first because the loop below overwrites T[i, k]
                            // while still needing its old value.
                            double temp = T.m_val[i, k];
                            for (j = 0; j < T.m_cols; j++)
                                T.m_val[i, j] -= temp * T.m_val[k, j];
                        }
                }

                for (i = 0; i < m_rows; i++)
                    for (j = 0; j < m_cols; j++)
                        m_val[i, j] = T.m_val[i, m_cols + j];

            }
        }

        /// <summary>
        /// Reduces a copy to upper triangular form and multiplies the pivots, negating once per row
        /// swap; for [[0,1],[1,0]] one swap and pivots 1 and 1 give -1.
        /// </summary>
        public double Det()
        {
            int i, j, k, swap;
            double dd,s;
            dd = 1.0;
            if (m_rows != m_cols)
                throw new ArrayTypeMismatchException("Determinant of a non-square matrix.");
            Matrix tmp = new Matrix(this);
            for (k = 0; k < m_rows; k++)
            {
                // A zero column means the determinant is exactly 0.0, so the loop stops early.
                if ((swap = tmp.pivot(k)) == (-1))
                    return 0.0;
                // pivot returns 0 when no swap was made and the new row index otherwise, and each
                // swap of two rows negates the determinant.
                if (swap != 0) dd = -dd;
                dd *= tmp.m_val[k, k];

                for (i = k + 1; i < m_rows; i++)
                {
                    // Only columns right of k are updated, since column k below the pivot is never
                    // read again.
                    s = tmp.m_val[i, k] / tmp.m_val[k, k];
                    for (j = k + 1; j < m_rows; j++)
                        tmp.m_val[i, j] = tmp.m_val[i, j] - s * tmp.m_val[k, j];
                }

            }
            return dd;
        }

        /// <summary>
        /// Returns the square root of the sum of squared elements; for the row [[3,4]] this is 5.
        /// </summary>
        public double Norm()
        {
            double s = 0.0;

            for (int i = 0; i < m_rows; i++)
                for (int j = 0; j < m_cols; j++)
                    s += m_val[i, j] * m_val[i, j];

            return Math.Sqrt(s);
        }

        /// <summary>
        /// Takes the minor without the given row and column, then applies the sign for (row + col);
        /// for [[1,2],[3,4]], Cofact(0,1) is -3. On a 1 by 1 matrix the minor is 0 by 0, whose Det
        /// returns 1.0 because its loop never runs.
        /// </summary>
        public double Cofact(int row, int col)
        {
            if (m_rows != m_cols)
                throw new ArrayTypeMismatchException("Cofactor of a non-square matrix.");

            if (row >= m_rows)
                throw new IndexOutOfRangeException("Row index out of range.");

            if (col >= m_cols)
                throw new IndexOutOfRangeException("Column index out of range.");

            Matrix N = new Matrix(m_rows - 1, m_cols - 1);

            int i, j, i1, j1;

            // i1 and j1 advance only for kept rows and columns, so they index the smaller minor
            // while i and j walk the full matrix.
            for (i = i1 = 0; i < m_rows; i++)
            {
                if (i != row)
                {
                    for (j = j1 = 0; j < m_cols; j++)
                    {
                        if (j != col)
                        {
                            N.m_val[i1, j1] = m_val[i, j];
                            j1++;
                        }
                    }
                    i1++;
                }
            }


            double dd;

            dd = N.Det();

            // Odd row + col sums get a negative sign, following the checkerboard pattern of
            // cofactors.
            if (((row + col) % 2) == 1) dd = -dd;

            return dd;
        }

                       
        // Matrix condition number
        public double Cond()
        {
            // Multiplies the Frobenius norms of the matrix and its inverse; the inversion throws
            // for a non-square or singular matrix.
            Matrix m = !this;
            return (Norm() * m.Norm());
        }

        // Check square matrix
        public bool IsSquare
        {
            get
            {
                return (m_rows == m_cols);
            }
        }

        // Check singular matrix 
        public bool IsSingular
        {
            get
            {
                // Non-square matrices report false rather than throwing; square ones are singular
                // only when Det returns exactly zero.
                if (m_rows != m_cols)
                    return false;
                else
                    return (Det() == 0d);
            }
        }

        // Check diagonal matrix
        public bool IsDiagonal
        {
            get
            {
                // Only square matrices can be diagonal here; every element off the diagonal must
                // be exactly zero.
                if (m_rows != m_cols)
                    return false;
                for (int i = 0; i < m_rows; i++)
                    for (int j = 0; j < m_cols; j++)
                        if (i != j && m_val[i, j] != 0.0)
                            return false;
                
                return true;
            }
        }

        // Check scalar matrix
        public bool IsScalar
        {
            get
            {
                double a;

                if (IsDiagonal == false)
                    return false;
                // IsDiagonal has already ensured a square matrix, so comparing each diagonal
                // element with the first one suffices.
                a = m_val[0, 0];
                for (int i = 1; i < m_rows; i++)
                {
                    if (m_val[i, i] != a)
                        return false;
                }
                return true;
            }
        }

        // Check unit matrix
        public bool IsUnit
        {
            get
            {
                // Besides diagonal form, every diagonal element must be exactly 1.0.
                if (IsDiagonal == false)
                    return false;
                for (int i = 0; i < m_rows; i++)
                {
                    if (m_val[i, i] != 1.0)
                        return false;
                    
                }
                return true;
            }
        }

        // Check null matrix
        public bool IsNull
        {
            get
            {
                // Any shape can qualify, as no squareness test is made.
                for (int i = 0; i < m_rows; i++)
                    for (int j = 0; j < m_cols; j++)
                        if (m_val[i, j] != 0.0)
                            return false;
                
                return true;
            }
        }

        // Check symmetric matrix
        public bool IsSymmetric
        {
            get
            {
                if (m_rows != m_cols) return false;
                // Each off-diagonal pair is checked twice, once from each side, which gives the
                // same answer.
                for (int i = 0; i < m_rows; i++)
                    for (int j = 0; j < m_cols; j++)
                        if (m_val[i, j] != m_val[j, i])
                            return false;
                
                return true;
            }
        }

        // Check skew-symmetric matrix
        public bool IsSkewSymmetric
        {
            get
            {
                if (m_rows != m_cols)
                    return false;
                
                // The check also covers the diagonal, where x must equal -x, so only zero diagonal
                // elements pass.
                for (int i = 0; i < m_rows; i++)
                    for (int j = 0; j < m_cols; j++)
                        if (m_val[i, j] != -m_val[j, i])
                            return false;
                
                return true;
            }
        }

        // Check upper triangular matrix
        public bool IsUpperTriangular
        {
            get
            {
                if (m_rows != m_cols)
                    return false;
                // Scans the elements below the diagonal, row i against columns 0 through i - 1.
                for (int i = 1; i < m_rows; i++)
                    for (int j = 0; j < i; j++)
                        if (m_val[i, j] != 0.0)
                            return false;
                
                return true;
            }
        }

        // Check lower triangular matrix
        public bool IsLowerTriangular
        {
            get
            {
                if (m_rows != m_cols)
                    return false;

                // Indexing [j, i] with j < i scans the elements above the diagonal, which must all
                // be zero.
                for (int i = 1; i < m_cols; i++)
                    for (int j = 0; j < i; j++)
                        if (m_val[j, i] != 0.0)
                            return false;
                
                return true;
            }
        }
        // Matrix private methods

        // Pivoting
        private int pivot(int row)
        {
            // Finds the largest absolute nonzero value in column row at or below that row and
            // swaps its row up; returns -1 when all are zero, 0 when no swap was needed, otherwise
            // the swapped row's index.
            int maxloc;
            double maxval, temp;

            maxloc = row;
            maxval = (-1.0);
            for (int i = row; i < m_rows; i++)
            {
                temp = Math.Abs(m_val[i, row]);
                // maxval starts at -1.0 and zeros are skipped, so maxloc stays at row when the
                // whole column is zero.
                if (temp > maxval && temp != 0.0)
                {
                    maxval = temp;
                    maxloc = i;
                }
            }

            if (m_val[maxloc, row] == 0.0)
                return (-1);

            if (maxloc != row)
            {
                // The swap covers every column of this matrix, which for the augmented matrices of
                // Solve and Inv includes the right-hand part and keeps the system consistent.
                for (int i = 0; i < m_cols; i++)
                {
                    temp = m_val[maxloc, i];
                    m_val[maxloc, i] = m_val[row, i];
                    m_val[row, i] = temp;
                }
                // A swap happens only for maxloc > row, so the returned index is never 0 and
                // callers read any nonzero value as one swap.
                return maxloc;
            }
            else
                return (0);
        }

        // Matrix equal (1)
        public override bool Equals(object obj)
        {
            // obj == this compares references here; other Matrix instances fall through to the
            // element-wise == operator.
            if (obj == null) return false;
            if (obj == this) return true;
            Matrix m = obj as Matrix;
            if ((object)m == null)
                return false;
            else
                return m == this;
        }

        // Matrix hash code
        // Built from the size and the values, as Equals compares them.
        public override int GetHashCode()
        {
            // The hash is built from the size and every element, the same data that == compares.
            int hash = m_rows * 31 + m_cols;
            for (int i = 0; i < m_rows; i++)
                for (int j = 0; j < m_cols; j++)
                    hash = hash * 31 + m_val[i, j].GetHashCode();
            return hash;
        }

        // Matrix string converter (1)
        public override string ToString()
        {
            string ret;

            // A 2 by 2 matrix [[1,2],[3,4]] becomes "((1,2),(3,4))", each element formatted by
            // double.ToString.
            ret = "(";
            for (int i = 0; i < m_rows; i++)
            {
                if (i > 0)
                    ret = ret + ",";
                ret = ret + "(";
                for (int j = 0; j < m_cols; j++)
                {
                    if (j > 0)
                        ret = ret + ",";
                    ret = ret + m_val[i, j].ToString();
                }
                ret = ret + ")";
            }
            ret = ret + ")";
            return ret;
        }
    }
}
