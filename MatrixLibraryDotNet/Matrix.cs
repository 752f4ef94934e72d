/*
 * Dense matrix of doubles stored in one public two-dimensional array. It provides checked element
 * access, reshaping, row and column slicing, arithmetic operators, Gauss-Jordan inversion,
 * Cholesky factorization, balancing and a matrix exponential. expM drives most of the rest: it
 * calls trace, the operators, balance, getSubMatrix, norm(1) and inverse, and balance in turn uses
 * rowSumSubii, colSumSubii, getColumn and setColumn. Every shape query reads array on each call,
 * so methods that reallocate change nrows and ncols at once. eye, zero and balance write into the
 * matrix they are called on as well as producing a result, and errors are reported with the nested
 * exception types.
 */
using System;
using System.Numerics;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace MatrixLibraryDotNet
{
    public class Matrix
    {

        private const int ROWS = 0;
        private const int COLS = 1;


        /// <summary>
        /// Thrown by the two indexers and by the row and column accessors when an index falls
        /// outside the stored array, so callers see this type for those checks instead of the
        /// runtime's IndexOutOfRangeException.
        /// </summary>
        public class BoundsViolation : SystemException
        {
            public BoundsViolation() : base()
            {
            }
        }

        public class AssignmentViolation : SystemException
        {
            public AssignmentViolation() : base()
            {
            }
        }
        /// <summary>
        /// Thrown by inverse when the chosen pivot is exactly zero.
        /// </summary>
        public class singularMatrixViolation : SystemException
        {
            public singularMatrixViolation() : base()
            {
            }
        }
        /// <summary>
        /// Thrown by cholDecomp when a diagonal term of the factorization comes out zero or
        /// negative.
        /// </summary>
        public class nonPosDefinite : SystemException
        {
            public nonPosDefinite() : base()
            {
            }
        }

        /// <summary>
        /// Thrown for shape errors: non-positive sizes in the constructors, mismatched operands in
        /// the operators and Assign, and vector-only methods called on a full matrix.
        /// </summary>
        public class InconsistentDimension : SystemException
        {
            public InconsistentDimension() : base()
            {
            }
        }

        // constructors
        public Matrix(): this(3, 1, 0)
        {
           
        }

        /// <summary>
        /// Creates an n by m matrix of zeros by delegating to the three-argument constructor, which
        /// requires both sizes to be positive.
        /// </summary>
        public Matrix(int n, int m): this(n, m, 0)
        {
           
        }

        /// <summary>
        /// Creates an n by 1 column vector of zeros; getSubColumn relies on this shape so that both
        /// the single-index and the [i, 0] indexers apply.
        /// </summary>
        public Matrix(int n): this(n, 1, 0)
        {
            
        }

        /// <summary>
        /// Read from the second dimension of array on every call, so it reflects any reallocation
        /// by resize, expand or ResizeAndAssign immediately.
        /// </summary>
        public int ncols
        {
            get
            {
                return array.GetLength(1);
            }
        }

        /// <summary>
        /// Row count from the first dimension of array; like ncols it is never cached.
        /// </summary>
        public int nrows
        {
            get
            {
                return array.GetLength(0);
            }
        }

        /// <summary>
        /// Row-then-column access with a range check on both indices, so negative or too-large
        /// indices throw BoundsViolation; most methods here go through it rather than touching
        /// array directly.
        /// </summary>
        public double this[int row, int col]
        {
            get
            {
                if (row >= array.GetLength(0) || row < 0 || col >= array.GetLength(1) || col < 0)
                    throw new BoundsViolation();
                return array[row, col];
            }
            set
            {
                if (row >= array.GetLength(0) || row < 0 || col >= array.GetLength(1) || col < 0)
                    throw new BoundsViolation();
                array[row, col] = value;
            }
        }

        /// <summary>
        /// Single-index access for vectors only: a 1 by n row maps elem to array[0, elem] and an n
        /// by 1 column maps it to array[elem, 0]. For example, a 5 by 1 column with elem 3 reads
        /// array[3, 0]. A 1 by 1 matrix takes the row branch, which gives the same cell for elem 0.
        /// </summary>
        public double this[int elem]
        {
            get
            {
                // Throws when elem passes the end of the vector or when neither dimension is 1,
                // that is, when the matrix is not a vector.
                if (((nrows == 1) & (elem >= ncols)) | ((ncols == 1) & (elem >= nrows)) | ((nrows != 1) & (ncols != 1)))
                {
                    throw new BoundsViolation();
                }
                if (nrows == 1)
                    return array[0, elem];
                else
                    return array[elem, 0];
            }
            set
            {
                if (((nrows == 1) & (elem >= ncols)) | ((ncols == 1) & (elem >= nrows)) | ((nrows != 1) & (ncols != 1)))
                {
                    throw new BoundsViolation();
                }
                if (nrows == 1)
                    array[0, elem] = value;
                else
                    array[elem, 0] = value;
            }
        }
        /// <summary>
        /// The only storage, indexed [row, col]. resize, expand, ResizeAndAssign and Dispose
        /// replace it with a new array, so a reference taken to the old array no longer reflects
        /// this matrix after those calls.
        /// </summary>
        public double[,] array;

        // Pade approximation norm limits
        private double[] q = new double[] { 0.01495585217958292, 0.253939833006323, 0.9504178996162932, 2.097847961257068, 5.371920351148152 };

        // Pade approximation coefficients
        private double[] b = new double[] { 6.476475253248e+16, 3.238237626624e+16, 7.7717703038976e+15, 1.1873537964288e+15, 1.29060195264e+14, 1.05594705216e+13, 6.704425728e+11, 3.352212864e+10, 1.32324192e+09, 4.08408e+07, 960960.0, 16380.0, 182.0, 1.0 };

        /// <summary>
        /// Primary constructor: both sizes must be at least 1, otherwise InconsistentDimension is
        /// thrown before anything is allocated.
        /// </summary>
        public Matrix(int n, int m, double initval)
        {
            if (n <= 0 | m <= 0)
            {
                throw new InconsistentDimension();
            }

            array = new double[n, m];

            {
                int i;
                int endI = n - 1;
                int j;
                int endJ = m - 1;
                // A new double array already holds 0.0, so this fill only changes the content when
                // initval is nonzero, as it is when balance creates its scale vector with initval
                // 1.
                for (i = 0; i <= endI; i++)
                {
                    for (j = 0; j <= endJ; j++)
                    {
                        array[i, j] = initval;
                    }
                }
            }
        }

        /// <summary>
        /// Copy constructor. Clone on a double[,] gives an independent array because the elements
        /// are value types, so later writes to either matrix do not affect the other; inverse and
        /// cholDecomp use it to work on a copy.
        /// </summary>
        public Matrix(Matrix A)
        {
            array = (double[,])A.array.Clone();
        }

        /// <summary>
        /// Builds a rows by cols matrix from a flat row-major array, taking element (i, j) from A[i
        /// * cols + j]. With rows 2 and cols 3, element (1, 2) comes from A[5]. A must hold at
        /// least rows * cols values.
        /// </summary>
        public Matrix(double[] A, int rows, int cols)
        {
            if (rows == 0 | cols == 0)
            {
                throw new InconsistentDimension();
            }

            array = new double[rows, cols];

            {
                int i;
                int endI = rows - 1;
                for (i = 0; i <= endI; i++)
                {
                    int j;
                    int endJ = cols - 1;
                    for (j = 0; j <= endJ; j++)
                    {
                        array[i, j] = A[i * cols + j];
                    }
                }
            }
        }

        /// <summary>
        /// Drops the reference to the storage; afterwards any member that reads array, including
        /// nrows and ncols, throws NullReferenceException.
        /// </summary>
        public void Dispose()
        {
            array = null;
        }

        public Matrix size()
        {
            // Returns a 2 by 1 column vector holding [nrows, ncols], filled through the
            // single-index setter.
            var output = new Matrix(2) { [0] = nrows, [1] = ncols };
            return output;
        }

        /// <summary>
        /// Copies B into the existing storage element by element without reallocating, so the
        /// shapes must match exactly; expM uses this to load a matrix into a preallocated work
        /// matrix.
        /// </summary>
        public void Assign(Matrix B)
        {
            if (B.nrows != nrows | B.ncols != ncols)
            {
                throw new InconsistentDimension();
            }

            {
                int i;
                int endI = nrows - 1;
                for (i = 0; i <= endI; i++)
                {
                    int j;
                    int endJ = ncols - 1;
                    for (j = 0; j <= endJ; j++)
                    {
                        this[i, j] = B[i, j];
                    }
                }
            }
        }

        /// <summary>
        /// Grows the matrix by newRows rows and newCols columns, keeping the old values in the
        /// top-left block and zeros elsewhere. For example, a 2 by 2 matrix after expand(1, 3)
        /// becomes 3 by 5, with the original four values in rows 0-1 and columns 0-1.
        /// </summary>
        public void expand(int newRows, int newCols)
        {
            if (newRows < 0 | newCols < 0)
            {
                throw new InconsistentDimension();
            }

            // The old values are saved first because the next allocation replaces array, and nrows
            // and ncols read their sizes from array.
            double[,] output = new double[nrows, ncols];

            // copy old values into new matrix
            {
                int i;
                int endI = nrows - 1;
                for (i = 0; i <= endI; i++)
                {
                    int j;
                    int endJ = ncols - 1;
                    for (j = 0; j <= endJ; j++)
                    {
                        output[i, j] = array[i, j];
                    }
                }
            }

            // allocate new memory for array
            array = new double[nrows + newRows, ncols + newCols];

            // assign old values to new array
            {
                int i;
                // At this point nrows and ncols report the enlarged array, so subtracting newRows
                // and newCols recovers the old sizes for the loop bounds.
                int endI = nrows - newRows - 1;
                for (i = 0; i <= endI; i++)
                {
                    int j;
                    int endJ = ncols - newCols - 1;
                    for (j = 0; j <= endJ; j++)
                    {
                        array[i, j] = output[i, j];
                    }
                }
            }
        }


        /// <summary>
        /// Changes the shape to rows by cols and keeps the overlapping top-left block. For example,
        /// resizing 3 by 4 to 2 by 6 keeps the 2 by 4 block and leaves columns 4 and 5 at zero.
        /// Zero sizes are accepted here, although the constructors reject them.
        /// </summary>
        public void resize(int rows, int cols)
        {
            if (rows < 0 | cols < 0)
            {
                throw new InconsistentDimension();
            }


            double[,] output = new double[rows, cols];

            // copy old values into new matrix

            int colLength = Conversion.Int(Math.Min(cols, ncols));
            // The overlap sizes are computed while array still has its old shape; after the
            // reallocation, nrows and ncols would report the new sizes.
            int rowLength = Conversion.Int(Math.Min(rows, nrows));
            {
                int i;
                int endI = rowLength - 1;
                for (i = 0; i <= endI; i++)
                {
                    int j;
                    int endJ = colLength - 1;
                    for (j = 0; j <= endJ; j++)
                    {
                        output[i, j] = array[i, j];
                    }
                }
            }


            // allocate new memory for array
            array = new double[rows, cols];

            // assign old values to new array
            {
                int i;
                int endI = rowLength - 1;
                for (i = 0; i <= endI; i++)
                {
                    int j;
                    int endJ = colLength - 1;
                    for (j = 0; j <= endJ; j++)
                    {
                        array[i, j] = output[i, j];
                    }
                }
            }
        }

        /// <summary>
        /// zero clears the current contents first, so resize carries only zeros into the new shape
        /// and every element of the result is 0.0.
        /// </summary>
        public void resizeAndZero(int rows, int cols)
        {
            zero();
            resize(rows, cols);
        }

        /// <summary>
        /// Replaces the storage with a new array of B's shape and copies B into it; unlike Assign,
        /// the shapes need not match. The loop bounds are read after the reallocation, so they
        /// equal B's sizes.
        /// </summary>
        public void ResizeAndAssign(Matrix B)
        {
            array = new double[B.nrows, B.ncols];

            {
                int i;
                int endI = nrows - 1;
                for (i = 0; i <= endI; i++)
                {
                    int j;
                    int endJ = ncols - 1;
                    for (j = 0; j <= endJ; j++)
                    {
                        array[i, j] = B[i, j];
                    }
                }
            }
        }

        /// <summary>
        /// Overwrites this square matrix's own storage with the identity and returns a separate
        /// copy of it; expM builds its identity as new Matrix(n, n).eye(). A non-square shape
        /// throws InconsistentDimension.
        /// </summary>
        public Matrix eye()
        {
            var output = new Matrix(nrows, ncols);

            if (nrows != ncols)
                throw new InconsistentDimension();

            {
                int i;
                int endI = nrows - 1;
                for (i = 0; i <= endI; i++)
                {
                    int j;
                    int endJ = ncols - 1;
                    for (j = 0; j <= endJ; j++)
                    {
                        if (i == j)
                            array[i, i] = 1.0;
                        else
                            array[i, j] = 0.0;
                    }
                }
            }
            output.Assign(this);
            return output;
        }

        /// <summary>
        /// Returns a new ncols by nrows matrix with output[j, i] = A[i, j], so a 2 by 3 input gives
        /// a 3 by 2 result; this matrix is left unchanged.
        /// </summary>
        public Matrix transpose()
        {
            var A = this;
            var output = new Matrix(ncols, nrows);
            {
                int i;
                int endI = nrows - 1;
                for (i = 0; i <= endI; i++)
                {
                    int j;
                    int endJ = ncols - 1;
                    for (j = 0; j <= endJ; j++)
                    {
                        output[j, i] = A[i, j];
                    }
                }
            }
            return output;
        }

        /// <summary>
        /// Gauss-Jordan elimination with full pivoting, done in place on a copy so this matrix is
        /// not changed. Each pass takes the largest-magnitude entry among the rows and columns not
        /// yet used as pivots, moves it onto the diagonal with a row swap, and eliminates its
        /// column from every other row while the inverse builds up in the same storage. The final
        /// loop undoes the swaps as column swaps. The size comes from nrows, so the input is
        /// treated as square.
        /// </summary>
        public Matrix inverse()
        {
            // Initialized to zero because they are only assigned inside nested conditionals, which
            // C# definite-assignment analysis cannot follow.
            int iRow = 0, iCol = 0;

            int m = nrows;
            // Counts, for each column, how often it has served as a pivot: 0 means still available
            // and 1 means already used.
            int[] ipivot = new int[m];
            // indxr and indxc record the row and the column of the pivot chosen in each pass; the
            // unscrambling loop at the end needs both.
            int[] indxr = new int[m];
            int[] indxc = new int[m];
            double vmax, piv, t;


            var Ainv = new Matrix(this);

            {
                int _i;
                int endI = m - 1;
                for (_i = 0; _i <= endI; _i++)
                    ipivot[_i] = 0;
            }

            {
                int _i;
                int endI = m - 1;
                for (_i = 0; _i <= endI; _i++)
                {
                    // Reset on every pass so the search finds the largest remaining entry. The
                    // comparison is >=, so even an all-zero candidate set selects a position,
                    // which then reaches the singular check.
                    vmax = 0.0;
                    {
                        int _j;
                        int endJ = m - 1;
                        for (_j = 0; _j <= endJ; _j++)
                        {
                            // Rows whose index has already been used as a pivot column are left
                            // out of the search.
                            if (ipivot[_j] != 1)
                            {
                                {
                                    int _k;
                                    int endK = m - 1;
                                    for (_k = 0; _k <= endK; _k++)
                                    {
                                        if (ipivot[_k] == 0)
                                        {
                                            if (Math.Abs(Ainv[_j, _k]) >= vmax)
                                            {
                                                vmax = Math.Abs(Ainv[_j, _k]);
                                                iRow = _j;
                                                iCol = _k;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Marks the chosen column as used so that later passes skip it.
                    ipivot[iCol] += 1;
                    // The swap puts the pivot at (iCol, iCol); it is recorded in indxr and indxc
                    // and reversed on the columns at the end.
                    if (iRow != iCol)
                    {
                        {
                            int _l;
                            int endL = m - 1;
                            for (_l = 0; _l <= endL; _l++)
                            {
                                t = Ainv[iRow, _l];
                                Ainv[iRow, _l] = Ainv[iCol, _l];
                                Ainv[iCol, _l] = t;
                            }
                        }
                    }

                    indxr[_i] = iRow;
                    indxc[_i] = iCol;
                    // Only an exact zero pivot is rejected; a very small pivot passes and produces
                    // large entries.
                    if (Ainv[iCol, iCol] == 0.0)
                        throw new singularMatrixViolation();
                    // Setting the pivot cell to 1.0 before the row is scaled leaves piv in that
                    // cell, and piv is the matching entry of the inverse. For the 1 by 1 matrix
                    // [4], piv is 0.25, the cell is set to 1.0, and scaling leaves 0.25, which is
                    // the inverse.
                    piv = 1 / Ainv[iCol, iCol];
                    Ainv[iCol, iCol] = 1.0;
                    {
                        int _l;
                        int endL = nrows - 1;
                        for (_l = 0; _l <= endL; _l++)
                        {
                            Ainv[iCol, _l] *= piv;
                        }
                    }
                    {
                        int _k;
                        int endK = nrows - 1;
                        for (_k = 0; _k <= endK; _k++)
                        {
                            // For every other row, the column factor is saved, the column entry is
                            // zeroed and the scaled pivot row is subtracted. Zeroing first makes
                            // that cell end up as -t * piv, the inverse entry, instead of 0.
                            if (_k != iCol)
                            {
                                t = Ainv[_k, iCol];
                                Ainv[_k, iCol] = 0.0;
                                {
                                    int _l;
                                    int endL = nrows - 1;
                                    for (_l = 0; _l <= endL; _l++)
                                    {
                                        Ainv[_k, _l] -= Ainv[iCol, _l] * t;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            {
                int _l;
                // The swaps are undone from last to first because each later swap was applied on
                // top of the earlier ones.
                for (_l = m - 1; _l >= 0; _l--)
                {
                    if (indxr[_l] != indxc[_l])
                    {
                        {
                            int _k;
                            int endK = m - 1;
                            for (_k = 0; _k <= endK; _k++)
                            {
                                t = Ainv[_k, indxr[_l]];
                                Ainv[_k, indxr[_l]] = Ainv[_k, indxc[_l]];
                                Ainv[_k, indxc[_l]] = t;
                            }
                        }
                    }
                }
            }

            ipivot = null;

            indxr = null;
            indxc = null;

            return Ainv;
        }

        /// <summary>
        /// Sums the absolute values in row row, skipping the diagonal entry at column row; for row
        /// [3, -1, 2] at index 0 the result is 1 + 2 = 3. balance uses it as the off-diagonal row
        /// weight.
        /// </summary>
        public double rowSumSubii(int row)
        {
            double sum = 0.0;
            if (row >= nrows)
                throw new BoundsViolation();
            {
                int jj;
                int endJj = ncols - 1;
                for (jj = 0; jj <= endJj; jj++)
                {
                    if (jj != row)
                        sum += Math.Abs(this[row, jj]);
                }
            }
            return sum;
        }

        /// <summary>
        /// Column counterpart of rowSumSubii: sums the absolute values of column col, skipping the
        /// entry at row col.
        /// </summary>
        public double colSumSubii(int col)
        {
            double sum = 0.0;
            if (col >= ncols)
                throw new BoundsViolation();
            {
                int ii;
                int endIi = nrows - 1;
                for (ii = 0; ii <= endIi; ii++)
                {
                    if (ii != col)
                        sum += Math.Abs(this[ii, col]);
                }
            }
            return sum;
        }

        /// <summary>
        /// Plain signed sum of one column, with both bounds checked; unlike colSumSubii, it keeps
        /// the signs and includes the diagonal.
        /// </summary>
        public double columnSum(int col)
        {
            double sum = 0.0;
            if (col > ncols - 1 | col < 0)
                throw new BoundsViolation();
            {
                int ii;
                int endIi = nrows - 1;
                for (ii = 0; ii <= endIi; ii++)
                {
                    sum += array[ii, col];
                }
            }
            return sum;
        }

        /// <summary>
        /// Cholesky factorization that returns the lower-triangular L whose product with its
        /// transpose equals this matrix. Only the diagonal and the upper triangle of the input are
        /// read. The off-diagonal values of L are written below the diagonal of the copy and its
        /// diagonal into p, and the last loop moves p onto the diagonal and clears the upper
        /// triangle. For [[4, 2], [2, 3]] the result is [[2, 0], [1, √2]].
        /// </summary>
        public Matrix cholDecomp()
        {
            var a = new Matrix(this);
            var p = new double[nrows];
            int n = nrows;
            {
                int i;
                int endI = n;
                for (i = 0; i < endI; i++)
                {
                    p[i] = 0.0;
                }
            }
            {
                int i;
                int endI = n;
                for (i = 0; i < endI; i++)
                {
                    int j;
                    {
                        int k;
                        double sum;
                        for (j = i; j < n; j++)
                        {
                            sum = a[i, j];
                            // Subtracts the products of the L entries already computed for rows i
                            // and j; a[i, k] and a[j, k] with k < i were written below the
                            // diagonal in earlier passes.
                            for (k = i - 1; k >= 0; k--)
                            {
                                sum -= a[i, k] * a[j, k];
                            }
                            if (i == j)
                            {
                                // A zero or negative value means the matrix is not positive
                                // definite; rejecting zero also keeps p[i] from being 0 when it is
                                // used as a divisor below.
                                if (sum <= 0.0)
                                    throw new nonPosDefinite();
                                p[i] = Math.Sqrt(sum);
                            }
                            else
                            {
                                // The value is stored below the diagonal, so the upper-triangle
                                // inputs a[i, j] needed by later passes are not overwritten before
                                // they are read.
                                a[j, i] = sum / p[i];
                            }
                        }
                    }
                }
            }
            {
                int i;
                int endI = n;
                // Puts p on the diagonal and zeros the strict upper triangle, which still held
                // input values.
                for (i = 0; i < endI; i++)
                {
                    int j;
                    for (j = i; j < n; j++)
                    {
                        if (i == j)
                        {
                            a[i, j] = p[i];
                        }
                        else
                        {
                            a[i, j] = 0.0;
                        }
                    }
                }
            }
            return a;
        }

        // convert vector to diagonal matrix 

        public Matrix diag()
        {
            // Builds a square matrix with the vector's elements on the diagonal and zeros
            // elsewhere; for the 1 by 3 row [1, 2, 3] the result is 3 by 3 with 1, 2 and 3 down
            // the diagonal.
            int n = 0;
            Matrix A = this;
            Matrix A_diag;
            // The test holds when ncols or nrows equals 1, so only row or column vectors are
            // accepted, and n is then the vector length.
            if (2 * ncols - 2 == 0 | 2 * nrows - 2 == 0)
            {
                n = ncols * nrows;
                A_diag = new Matrix(n, n);
                {
                    int i;
                    int endI = n - 1;
                    for (i = 0; i <= endI; i++)
                    {
                        // A column vector is read down column 0 and a row vector along row 0; a 1
                        // by 1 input takes the row branch.
                        A_diag[i, i] = (nrows > 1 ? A[i, 0] : A[0, i]);
                    }
                }
            }
            else
            {
                throw new InconsistentDimension();
            }
            return A_diag;
        }

        // it makes the A matrix diagonally dominant

        public Matrix balance()
        {
            // Scales row ip by 1/f and column ip by f, with f a power of 2, until the off-diagonal
            // row and column weights are comparable. The result is n by n+1: the first n columns
            // hold the scaled matrix and the last column the accumulated factors, which expM
            // separates. Because A is set to this below, the scaling is applied to this matrix's
            // own storage. A diagonal entry is multiplied by both 1/f and f, so it stays
            // unchanged.
            if (nrows != ncols)
            {
                throw new InconsistentDimension();
            }
            Matrix A = new Matrix(nrows, ncols);
            // Starts at 1 so the factors can be multiplied in across sweeps; entry i ends as the
            // product of every f applied at index i.
            Matrix X = new Matrix(nrows, 1, initval: 1);
            Matrix temp = new Matrix(nrows, ncols + 1);

            double B2 = 2.0;   // B^2
            double B4 = 4.0;  // B^4
            bool changed = false;
            int n = nrows;


            // Scale to make A diagonally dominant
            A = this;

            // A sweep sets changed back to false whenever it scales something, so the loop ends
            // only after a full sweep makes no change.
            while (changed == false)
            {
                changed = true;

                // Loop over all rows and columns
                {
                    int ip;
                    int endIp = n - 1;
                    for (ip = 0; ip <= endIp; ip++)
                    {
                        //  Estimate sum of a given row and column of A
                        double r = 0.0;
                        double c = 0.0;
                        r = A.rowSumSubii(ip);
                        c = A.colSumSubii(ip);

                        // If r and c are not zero, scale so that they are equal
                        if (c != 0.0 & r != 0.0)
                        {
                            double g = r / B2;
                            double f = 1.0;
                            double s = c + r;
                            // Each doubling of f multiplies c by 4 and leaves r as it is, so c
                            // tracks the column weight times f squared; the two loops bring c
                            // between r/2 and 2r. Tracing r = 8 and c = 1: g is 4, one step gives
                            // f = 2 and c = 4, and c is not above 16.
                            while (c < g)
                            {
                                f *= B2;
                                c *= B4;
                            }
                            g = r * B2;
                            while (c > g)
                            {
                                f /= B2;
                                c /= B4;
                            }
                            // make sure that row and column stay balanced after scaling

                            if ((c + r) / f < 0.95 * s)
                            {
                                changed = false;

                                g = (1.0 / f);
                                X[ip, 0] *= f;   // store the scale factors in X
                                {
                                    int j;
                                    int endJ = n - 1;
                                    for (j = 0; j <= endJ; j++)
                                    {
                                        A[ip, j] *= g;
                                    }
                                }
                                {
                                    int i;
                                    int endI = n - 1;
                                    for (i = 0; i <= endI; i++)
                                    {
                                        A[i, ip] *= f;
                                    }
                                }
                            }
                        }
                    }
                }
            }


            {
                int i;
                int endI = n - 1;
                for (i = 0; i <= endI; i++)
                {
                    // Copies the scaled matrix into the first n columns of the result; the factor
                    // vector then goes into column n.
                    temp.setColumn(i, A.getColumn(i));
                }
            }

            temp.setColumn(n, X);

            return temp;
        }

        /// <summary>
        /// There are two paths. If the mean diagonal value is below 100 in magnitude, it is
        /// subtracted, the result is balanced, and the first of five low-order approximants whose
        /// 1-norm limit q[m] is met is used; the answer is then multiplied by e^shift, since
        /// removing a multiple of the identity divides the exponential by that factor. Otherwise,
        /// or if no limit fits, the balanced matrix is halved until its norm is at most q[4], a
        /// higher-order approximant is applied, and the result is squared once per halving. Both
        /// paths undo the balancing as S X Sinv.
        /// </summary>
        public Matrix expM()

        // expM returns the exponential matrix, exp(A)

        {
            var W = new Matrix(nrows, ncols);
            var W1 = new Matrix(nrows, ncols);
            var W2 = new Matrix(nrows, ncols);
            var X = new Matrix(nrows, ncols);
            // Identity of the same size, built by eye on a fresh matrix.
            var Is = new Matrix(nrows, ncols).eye();
            var temp = new Matrix(nrows, ncols + 1);
            // S and Sinv start as zero matrices and only their diagonals are filled from the
            // balance output, so S X Sinv multiplies entry (i, j) by f_i / f_j.
            var S = new Matrix(nrows, ncols);      // diagonal scale factors
            var Sinv = new Matrix(nrows, ncols);   // inverse diagonal scale factors
            var N = new Matrix(nrows, ncols);
            var D = new Matrix(nrows, ncols);
            var Nodd = new Matrix(nrows, ncols);
            var Neven = new Matrix(nrows, ncols);
            var num = new Matrix(nrows, ncols);
            var Xtemp = new Matrix(nrows, ncols);
            var den = new Matrix(nrows, ncols);
            double shift = 0.0;
            int Numsq = 0;
            W.Assign(this);

            // Shift A before expansion and unshift when done for stability

            shift = (1.0 / nrows) * W.trace();

            // shift is trace divided by nrows, the mean diagonal entry. Outside this range the
            // shifted path is skipped and the unshifted matrix goes straight to the halving path.
            if (Math.Abs(shift) < 100.0)
            {
                // Shift the matrix
                W1 = W - Is * shift;

                // Balance the shifted matrix 
                temp = W1.balance();
                // balance scales W1 itself, and W1 is a fresh result of the subtraction, so this
                // matrix stays intact; getSubMatrix then drops the factor column to leave the n by
                // n balanced matrix.
                W1 = temp.getSubMatrix(0, nrows - 1, 0, ncols - 1);

                // Store the diagonal scale factors
                {
                    int k;
                    int endK = nrows - 1;
                    for (k = 0; k <= endK; k++)
                    {
                        // Row k of temp's last column holds the product of all factors applied at
                        // index k.
                        S[k, k] = temp[k, ncols];
                        Sinv[k, k] = 1 / temp[k, ncols];
                    }
                }

                {
                    int m;
                    int endM = 5 - 1;
                    for (m = 0; m <= endM; m++)
                    {
                        // The limits are tried in increasing order, so the smallest m whose limit
                        // the 1-norm meets is used. If none fits, the loop ends without returning
                        // and control falls through to the halving path.
                        if (W1.norm(1) <= q[m])
                        {
                            N = b[0] * Is;
                            D = b[1] * Is;
                            W2 = W1 * W1;  // W2 = W^2 
                            Xtemp.Assign(W2);
                            {
                                int k;
                                for (k = 2; k <= (m + 1); k++)
                                {
                                    N = N + b[2 * k - 2] * Xtemp;
                                    D = D + b[2 * k - 1] * Xtemp;
                                    Xtemp *= W2;
                                }
                            }


                            // W1 times D supplies the odd powers and N the even ones; the
                            // denominator is the same with W1 negated, and X is the inverse of den
                            // times num.
                            num = (W1) * D + N;
                            den = (-1.0 * W1) * D + N;
                            X = (den.inverse()) * num;
                            // Multiplying by e^shift restores the subtracted shift, and S on the
                            // left with Sinv on the right undoes the balancing.
                            X = Math.Exp(shift) * S * X * Sinv;
                            return X;
                        }
                    }
                }
            }

            // Reloads the unshifted matrix; balance then scales W, a copy, so this matrix is not
            // changed.
            W.Assign(this);
            temp = W.balance();       // Balance the matrix 

            // Store the diagonal scale factors
            W = temp.getSubMatrix(0, nrows - 1, 0, ncols - 1);
            {
                int j;
                int endJ = nrows - 1;
                for (j = 0; j <= endJ; j++)
                {
                    S[j, j] = temp[j, ncols];
                    Sinv[j, j] = 1 / temp[j, ncols];
                }
            }
            // SQUARE WHILE NORM  >  Norm(theta13)  (70/89)  NUMSQ  ADJUSTS SCALING
            while (W.norm(1) > q[4])
            {
                // Each halving is counted in Numsq so the result can be squared back the same
                // number of times. With a 1-norm of 12, two halvings give 3, which is below q[4],
                // so Numsq is 2 and X is squared twice.
                W = 0.5 * W;
                Numsq += 1;
            }

            N = new Matrix(nrows, ncols);            // Nodd Even and Xtemp needed for higher order Pade approximation
            D = new Matrix(nrows, ncols);
            Nodd = new Matrix(nrows, ncols);
            Neven = new Matrix(nrows, ncols);


            // W2, N and W1 hold W², W⁴ and W⁶, so the nested products reach W¹³ in Nodd and W¹² in
            // Neven with few multiplications. Nodd collects the odd-indexed b terms times odd
            // powers, and Neven collects the even ones.
            W2 = W * W;
            N = W2 * W2;
            W1 = W2 * N;
            Nodd = W * (W1 * (b[13] * W1 + b[11] * N + b[9] * W2) + b[7] * W1 + b[5] * N + b[3] * W2 + b[1] * Is);

            Neven = W1 * (b[12] * W1 + b[10] * N + b[8] * W2) + b[6] * W1 + b[4] * N + b[2] * W2 + b[0] * Is;
            // The numerator adds the odd part and the denominator subtracts it, the same form as
            // num and den in the shifted path.
            num = Nodd + Neven;
            den = (-1.0 * Nodd) + Neven;

            X.Assign((den.inverse()) * num);

            // Squaring Numsq times reverses the halving, since exp(W) raised to the power 2^Numsq
            // equals the exponential of 2^Numsq times W.
            for (int k = 0, endk = Numsq; k < endk; k++) // SQUARE ROUTINE IF NUMSQ  >  0
                X *= X;

            X = S * X * Sinv;

            return X;
        }

        /// <summary>
        /// Defaults to the vector 2-norm, so calling it on a matrix with more than one row and more
        /// than one column throws InconsistentDimension.
        /// </summary>
        public double norm()
        {
            return norm(2);
        }

        /// <summary>
        /// Any inorm other than 1 or 2 takes the row-sum branch. For [[1, -2], [3, 4]] the absolute
        /// column sums are 4 and 6, so norm(1) is 6, and the absolute row sums are 3 and 7, so
        /// norm(3) is 7. expM compares norm(1) against its limits.
        /// </summary>
        public double norm(int inorm)
        {
            double norm = 0.0;
            // The running maxima start at 0.0, which works because absolute sums are never
            // negative; an all-zero matrix gives 0.
            double maxColSum = 0.0;
            double maxRowSum = 0.0;
            double rowSum = 0.0;
            double colSum = 0.0;

            switch (inorm)
            {
                // 1 returns the max column sum of the absolute array elements
                // 2 returns the 2-norm of a vector
                // 3 returns the max row sum of the absolute array elements

                case 1:
                    {
                        int i, j;
                        for (i = 0; i < ncols; i++)
                        {
                            colSum = 0.0;
                            for (j = 0; j < nrows; j++)
                            {
                                colSum += Math.Abs(this[j, i]);
                            }
                            if (colSum > maxColSum)
                                maxColSum = colSum;
                        }
                        norm = maxColSum;
                        break;
                    }

                case 2:
                    {
                        int i;
                        int j;
                        // Row vectors are tested first, so a 1 by 1 matrix returns the absolute
                        // value of its only entry; for [3, 4] the result is 5.
                        if (nrows == 1)
                        {
                            for (i = 0; i < ncols; i++)
                                norm += Math.Pow(this[0, i], 2);
                            norm = Math.Sqrt(norm);
                        }
                        else if (ncols == 1)
                        {
                            for (j = 0; j < nrows; j++)
                                norm += Math.Pow(this[j, 0], 2);
                            norm = Math.Sqrt(norm);
                        }
                        else
                        {
                            throw new InconsistentDimension();
                        }

                        break;
                    }

                default:

                    // Case 3
                    {
                        int i;
                        int j;
                        for (i = 0; i < nrows; i++)
                        {
                            rowSum = 0.0;
                            for (j = 0; j < ncols; j++)
                            {
                                rowSum += Math.Abs(this[i, j]);
                            }
                            if (rowSum.CompareTo(maxRowSum) == 1)
                                maxRowSum = rowSum;
                        }

                        norm = maxRowSum;
                        break;
                    }
            }

            return norm;
        }

        /// <summary>
        /// Sums this[i, i] for i below nrows. More rows than columns is rejected so that the
        /// diagonal index stays within the columns, while a wider matrix sums its first nrows
        /// diagonal entries. expM divides the result by nrows to get its shift.
        /// </summary>
        public double trace()
        {
            double sum = 0.0;

            if (nrows > ncols)
                throw new InconsistentDimension();
            {
                int i;
                int endI = nrows - 1;
                for (i = 0; i <= endI; i++)
                {
                    sum += this[i, i];
                }
            }
            return sum;
        }

        /// <summary>
        /// Mean of all entries, read directly from array.
        /// </summary>
        public double average()
        {
            double sum = 0.0;

            {
                int j;
                int endJ = nrows - 1;
                for (j = 0; j <= endJ; j++)
                {
                    int k;
                    int endK = ncols - 1;
                    for (k = 0; k <= endK; k++)
                    {
                        sum += array[j, k];
                    }
                }
            }


            // The divisor is an int product converted to double; if resize has left a zero
            // dimension, this computes 0.0 / 0 and gives NaN.
            sum /= nrows * ncols;

            return sum;
        }

        /// <summary>
        /// Mean of the first N entries of a vector. Column vectors are tested first, so a 1 by 1
        /// matrix uses column 0. An N beyond the vector length reaches array directly and throws
        /// IndexOutOfRangeException, while N of 0 or a non-vector matrix gives 0.
        /// </summary>
        public double vectorAverage(int N)

        {
            double sum = 0.0;
            if (ncols == 1)
            {
                {
                    int j;
                    var loopTo = N - 1;
                    for (j = 0; j <= loopTo; j++)
                    {
                        sum += array[j, 0];
                    }
                }
            }
            else if (nrows == 1)
            {
                {
                    int j;
                    var loopTo1 = N - 1;
                    for (j = 0; j <= loopTo1; j++)
                    {
                        sum += array[0, j];
                    }
                }
            }
            else
            {
                sum = 0;
            }

            if (N != 0)
                sum /= N;
            else
                sum = 0;

            return sum;
        }

        /// <summary>
        /// Works only when this and vec are column vectors of equal length. "Dot" returns a new 1
        /// by 1 matrix holding the dot product, and "TermByTerm" multiplies element by element into
        /// this matrix and returns it. Any other type string, or mismatched shapes, returns this
        /// matrix unchanged.
        /// </summary>
        public Matrix vectorMultiply(Matrix vec, string type)

        {
            int nRows = vec.nrows;
            int nCols = vec.ncols;

            // vector refers to this matrix itself, not to a copy, which is why the TermByTerm
            // branch changes the caller's matrix.
            Matrix vector = this;
            double dotProduct = 0.0;

            if ((nCols == 1) & (ncols == 1) & (nRows == nrows))
            {
                string opt = type;
                if (opt.CompareTo("Dot") == 0)
                {
                    {
                        int i;
                        int endI = nRows - 1;
                        for (i = 0; i <= endI; i++)
                        {
                            dotProduct += vector[i, 0] * vec[i, 0];
                        }
                    }
                    // For [1, 2, 3] dotted with [4, 5, 6], the value is 4 + 10 + 18 = 32.
                    vector = new Matrix(1, 1, dotProduct);
                }
                else if (opt.CompareTo("Cross") == 0)
                {
                }
                else if (opt.CompareTo("TermByTerm") == 0)
                {
                    {
                        int i;
                        int endI = nRows - 1;
                        for (i = 0; i <= endI; i++)
                        {
                            vector[i, 0] = vector[i, 0] * vec[i, 0];
                        }
                    }
                }
            }

            return vector;
        }

        /// <summary>
        /// Returns column c as a new nrows by 1 matrix. Only the upper bound is tested here; a
        /// negative c is caught by the indexer.
        /// </summary>
        public Matrix getColumn(int c)
        {
            var X = new Matrix(nrows, 1, 0);
            var A = this;
            if (c >= ncols)
            {
                throw new BoundsViolation();
            }
            {
                int i;
                int endI = nrows - 1;
                for (i = 0; i <= endI; i++)
                {
                    X[i, 0] = A[i, c];
                }
            }
            return X; // nrows x 1 matrix
        }

        /// <summary>
        /// Returns rows start through end, inclusive, of column c as a column vector with end -
        /// start + 1 rows, so start 2 and end 4 give 3 rows. If end is below start, the size is
        /// zero or negative and the constructor throws InconsistentDimension.
        /// </summary>
        public Matrix getSubColumn(int start, int end, int c)
        {
            var X = new Matrix(end - start + 1);
            {
                int i;
                int endI = end;
                for (i = start; i <= endI; i++)
                {
                    X[i - start, 0] = this[i, c];
                }
            }
            return X;
        }

        /// <summary>
        /// Writes x[i, 0] into column c from row 0 onward, one row for each row of x; balance uses
        /// it to fill its n by n+1 result column by column.
        /// </summary>
        public void setColumn(int c, Matrix x)
        {
            int numrow = x.nrows;
            int numcol = x.ncols;
            if (numrow != nrows & numcol != 1)
            {
                throw new InconsistentDimension();
            }
            {
                int i;
                int endI = numrow - 1;
                for (i = 0; i <= endI; i++)
                {
                    this[i, c] = x[i, 0];
                }
            }
        }

        /// <summary>
        /// Writes the first end - start + 1 entries of the single-column vec into rows start
        /// through end of column col; a vec with more than one column is rejected.
        /// </summary>
        public void setSubColumn(int start, int end, int col, Matrix vec)
        {
            if (vec.ncols > 1)
            {
                throw new InconsistentDimension();
            }
            {
                int i;
                int endI = end;
                for (i = start; i <= endI; i++)
                {
                    this[i, col] = vec[i - start, 0];
                }
            }
        }

        /// <summary>
        /// Returns row r as a new 1 by ncols matrix.
        /// </summary>
        public Matrix getRow(int r)
        {
            var X = new Matrix(1, ncols, 0);
            if (r >= nrows)
            {
                throw new BoundsViolation();
            }
            {
                int i;
                int endI = ncols - 1;
                for (i = 0; i <= endI; i++)
                {
                    X[0, i] = this[r, i];
                }
            }
            return X;
        }

        /// <summary>
        /// Returns columns start through end, inclusive, of row r as a 1 by (end - start + 1)
        /// matrix.
        /// </summary>
        public Matrix getSubRow(int start, int end, int r)
        {
            var X = new Matrix(1, end - start + 1);
            if (r >= nrows)
            {
                throw new BoundsViolation();
            }
            {
                int i;
                int endI = end;
                for (i = start; i <= endI; i++)
                {
                    X[0, i - start] = this[r, i];
                }
            }
            return X;
        }

        /// <summary>
        /// Replaces row r; x must be exactly one row of ncols entries.
        /// </summary>
        public void setRow(int r, Matrix x)
        {
            if (x.ncols != ncols | x.nrows != 1)
            {
                throw new InconsistentDimension();
            }
            {
                int i;
                int endI = ncols - 1;
                for (i = 0; i <= endI; i++)
                {
                    this[r, i] = x[0, i];
                }
            }
        }

        /// <summary>
        /// Returns the block of rows rstart to rend and columns cstart to cend, all inclusive,
        /// built one column at a time with getSubColumn and setColumn. expM calls it with 0, n-1,
        /// 0, n-1 on the n by n+1 balance result to drop the factor column.
        /// </summary>
        public Matrix getSubMatrix(int rstart, int rend, int cstart, int cend)
        {
            var X = new Matrix(rend - rstart + 1, cend - cstart + 1);
            {
                int i;
                int endI = cend;
                for (i = cstart; i <= endI; i++)
                {
                    X.setColumn(i - cstart, getSubColumn(rstart, rend, i));
                }
            }
            return X;
        }

        /// <summary>
        /// Copies B into the block that starts at (rstart, cstart) and has the inclusive sizes
        /// given. Only the upper ends are checked against this matrix, and B must have at least
        /// that many rows and columns, otherwise its indexer throws.
        /// </summary>
        public void setSubMatrix(int rstart, int rend, int cstart, int cend, Matrix B)
        {
            int Brows = rend - rstart + 1;
            int Bcols = cend - cstart + 1;
            if (rend > nrows - 1 | cend > ncols - 1)
            {
                throw new InconsistentDimension();
            }
            {
                int i;
                int endI = Brows - 1;
                for (i = 0; i <= endI; i++)
                {
                    int j;
                    int endJ = Bcols - 1;
                    for (j = 0; j <= endJ; j++)
                    {
                        array[rstart + i, cstart + j] = B[i, j];
                    }
                }
            }
        }

        /// <summary>
        /// Like eye, it clears this matrix's own storage and returns a separate copy of the zeros;
        /// resizeAndZero relies on the clearing.
        /// </summary>
        public Matrix zero()
        {
            var output = new Matrix(nrows, ncols);
            {
                int i;
                int endI = nrows - 1;
                for (i = 0; i <= endI; i++)
                {
                    int j;
                    int endJ = ncols - 1;
                    for (j = 0; j <= endJ; j++)
                    {
                        array[i, j] = 0.0;
                    }
                }
            }
            output.Assign(this);
            return output;
        }

        /// <summary>
        /// Copies a vector into a flat array. Rows are tested first, so a 1 by 1 matrix yields a
        /// single-element array, and any other shape throws.
        /// </summary>
        public double[] getVector()
        {
            double[] output;
            if (nrows == 1)
            {
                output = new double[ncols];
                {
                    int i;
                    int endI = ncols - 1;
                    for (i = 0; i <= endI; i++)
                    {
                        output[i] = array[0, i];
                    }
                }
            }
            else if (ncols == 1)
            {
                output = new double[nrows];
                {
                    int i;
                    int endI = nrows - 1;
                    for (i = 0; i <= endI; i++)
                    {
                        output[i] = array[i, 0];
                    }
                }
            }
            else
            {
                throw new InconsistentDimension();
            }

            return output;
        }

        /// <summary>
        /// Uses only the shape, so two matrices that EqualsMe judges equal always share a hash
        /// code, as Equals requires.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCode.Combine(nrows, ncols);
        }

        /// <summary>
        /// A null or non-Matrix argument fails the pattern test and gives false.
        /// </summary>
        public override bool Equals(object B)
        {
            return B is Matrix M && EqualsMe(M);
        }

        /// <summary>
        /// Matrices are equal only when the shapes match and no pair of entries compares unequal
        /// with !=. This makes 0.0 and -0.0 equal, while a NaN entry makes a matrix unequal even to
        /// itself.
        /// </summary>
        public bool EqualsMe(Matrix B)
        {
            int ArowSize = nrows;
            int AcolSize = ncols;
            var A = this;
            if ((B.nrows != A.nrows | B.ncols != A.ncols))
            {
                return false;
            }
            else
            {
                for (int i = 0, loopTo = ArowSize - 1; i <= loopTo; i++)
                {
                    for (int j = 0, loopTo1 = AcolSize - 1; j <= loopTo1; j++)
                    {
                        if (A[i, j] != B[i, j])
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// True only when every entry compares equal to 0.0, so -0.0 also counts as zero.
        /// </summary>
        public bool EqualsZero()
        {
            {
                int i;

                for (i = 0; i < nrows; i++)
                {
                    {
                        int j;
                        for (j = 0; j < ncols; j++)
                        {
                            if (this[i, j] != 0.0)
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// A vector becomes one comma-separated line, and any other matrix puts each row on its own
        /// line, with "\r\n" between rows; [[1, 2], [3, 4]] gives "1,2\r\n3,4". Numbers use
        /// double.ToString in the current culture. Column vectors are tested first, so a 1 by 1
        /// matrix prints its single value.
        /// </summary>
        public override string ToString()
        {
            string output = null;

            if (ncols == 1)
            {
                {
                    int j;
                    int endJ = nrows - 1;
                    for (j = 0; j <= endJ; j++)
                    {
                        if (j != 0)
                        {
                            output += (",");
                        }

                        output += array[j, 0].ToString();
                    }
                }
            }
            else if (nrows == 1)
            {
                {
                    int i;
                    int endI = ncols - 1;
                    for (i = 0; i <= endI; i++)
                    {
                        if (i != 0)
                        {
                            output += (",");
                        }

                        output += array[0, i].ToString();
                    }
                }
            }
            else
            {
                {
                    int i;
                    int endI = nrows - 1;
                    for (i = 0; i <= endI; i++)
                    {
                        if (i != 0)
                        {
                            output += ("\r\n");
                        }

                        {
                            int j;
                            int endJ = ncols - 1;
                            for (j = 0; j <= endJ; j++)
                            {
                                if (j != 0)
                                {
                                    output += (",");
                                }

                                output += array[i, j].ToString();
                            }
                        }
                    }
                }
            }

            return output;
        }


        public void writeVector(string vecName)
        {
            int maxDims = Conversion.Int(Math.Max(nrows, ncols));
            {
                int j;
                for (j = 0; j < maxDims - 1; j++)
                {
                }
            }
        }

        public void writeMatrix(string matName)
        {
            Matrix X = this;
            int q1 = X.nrows;
            int q = X.ncols;
            {
                int k;
                int endK = q1 - 1;
                for (k = 0; k <= endK; k++)
                {
                    {
                        int j;
                        int endJ = q - 2;
                        for (j = 0; j <= endJ; j++)
                        {
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Each entry is written in scientific notation with three decimals, followed by four
        /// spaces, and each row ends with "\n"; 1500 becomes "1.500e+3".
        /// </summary>
        public string WriteString()
        {
            string stringOut = "";
            {
                int i;
                for (i = 0; i < nrows; i++)
                {
                    {
                        int j;
                        for (j = 0; j < ncols; j++)
                        {
                            double value = this[i, j];
                            stringOut += value.ToString("0.000e+0"); ;
                            stringOut += "    ";
                        }
                    }

                    if (i < nrows)
                        stringOut += "\n";
                }
            }

            return stringOut;
        }

        /// <summary>
        /// Element-wise sum into a new matrix; the shapes must match exactly, otherwise
        /// InconsistentDimension is thrown.
        /// </summary>
        public static Matrix operator +(Matrix A, Matrix B)
        {
            int Arows = A.nrows;
            int Acols = A.ncols;
            Matrix output = new Matrix(Arows, Acols, 0.0);

            if (B.nrows != A.nrows || B.ncols != A.ncols)
            {
                throw new InconsistentDimension();
            }
            else
            {
                for (int i = 0, loopTo = Arows - 1; i <= loopTo; i++)
                {
                    for (int j = 0, loopTo1 = Acols - 1; j <= loopTo1; j++)
                        output[i, j] = A[i, j] + B[i, j];
                }
            }

            return output;
        }

        /// <summary>
        /// Element-wise difference A - B with the same shape rule; expM uses it to subtract shift
        /// times the identity.
        /// </summary>
        public static Matrix operator -(Matrix A, Matrix B)
        {
            int Arows = A.nrows;
            int Acols = A.ncols;
            Matrix output = new Matrix(Arows, Acols, 0.0);

            if (B.nrows != A.nrows | B.ncols != A.ncols)
            {
                throw new InconsistentDimension();
            }
            else
            {
                {
                    int i;
                    var loopTo = Arows - 1;
                    for (i = 0; i <= loopTo; i++)
                    {
                        var loopTo1 = Acols - 1;
                        for (int j = 0; j <= loopTo1; j++)
                            output[i, j] = A[i, j] - B[i, j];
                    }
                }
            }

            return output;
        }

        /// <summary>
        /// Element (i, j) is the sum over k of A[i, k] times B[k, j], so A's column count must
        /// equal B's row count; a 2 by 3 times a 3 by 4 gives a 2 by 4 result. The output starts at
        /// zero, so += accumulates each dot product.
        /// </summary>
        public static Matrix operator *(Matrix A, Matrix B)
        {
            int Arows = A.nrows;
            int Acols = A.ncols;
            int Brows = B.nrows;
            int Bcols = B.ncols;
            Matrix output;
            if (Acols != Brows)
            {
                throw new InconsistentDimension();
            }
            else
            {
                output = new Matrix(Arows, Bcols, 0.0);
                {
                    int i;
                    var loopTo = Arows - 1;
                    for (i = 0; i <= loopTo; i++)
                    {
                        {
                            int j;
                            var loopTo1 = Bcols - 1;
                            for (j = 0; j <= loopTo1; j++)
                            {
                                {
                                    int k;
                                    var loopTo2 = Acols - 1;
                                    for (k = 0; k <= loopTo2; k++)
                                    {
                                        output[i, j] += A[i, k] * B[k, j];
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return output;
        }

        /// <summary>
        /// Delegates to the scalar-first form, so both operand orders give the same result.
        /// </summary>
        public static Matrix operator *(Matrix A, double B)
        {
            var output = B * A;
            return output;
        }

        /// <summary>
        /// Multiplies every entry by B into a new matrix and leaves A unchanged; expM uses it to
        /// apply the b coefficients to powers of W.
        /// </summary>
        public static Matrix operator *(double B, Matrix A)
        {
            int Arows = A.nrows;
            int Acols = A.ncols;
            Matrix output = new Matrix(Arows, Acols, 0.0);
            {
                int i;
                var loopTo = Arows - 1;
                for (i = 0; i <= loopTo; i++)
                {
                    {
                        int j;
                        var loopTo1 = Acols - 1;
                        for (j = 0; j <= loopTo1; j++)
                        {
                            output[i, j] += A[i, j] * B;
                        }
                    }
                }
            }

            return output;
        }


    }
}
