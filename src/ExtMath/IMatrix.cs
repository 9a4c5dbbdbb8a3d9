/*
 * Declares what a matrix type offers under a fixed Guid: element access by row and column, resets,
 * inversion, solving, adjugate, cofactors, scalar measures such as Det, Norm and Cond, and shape
 * tests.
 */
using System;
using System.Runtime.InteropServices;

namespace ExtMath {

	[Guid("F0751008-3902-3ADC-BA36-84FD0572446D")]
	public interface IMatrix {

		int Rows {get;}
		int Columns {get;}
		double this[int row, int col] {get; set;}
		void SetNull();
		void SetUnit();
		Matrix Solve(Matrix v);
		Matrix Adj();
		void Inv();
		double Det();
		double Norm();
		double Cofact(int row, int col);
		double Cond();
		bool IsSquare {get;}
		bool IsSingular {get;}
		bool IsDiagonal {get;}
		bool IsScalar {get;}
		bool IsUnit {get;}
		bool IsNull {get;}
		bool IsSymmetric {get;}
		bool IsSkewSymmetric {get;}
		bool IsUpperTriangular {get;}
		bool IsLowerTriangular {get;}
	}
}
