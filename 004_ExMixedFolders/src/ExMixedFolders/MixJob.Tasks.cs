using System.Runtime.CompilerServices;
using Microsoft.Exchange.WebServices.Data;

namespace ExMixedFolders
{
    public partial class MixJob
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CopyTaskChanges(Task source, Task target)
        {
            try
            {
                if (xEErNFRet4ox929cv2u(yD2oaAqycxDQlESB4Ww(target), yD2oaAqycxDQlESB4Ww(source)))
                {
                    yMLwPNqieHMsjSnnllM(target, yD2oaAqycxDQlESB4Ww(source));
                }
            }
            catch
            {
            }
            try
            {
                if (xEErNFRet4ox929cv2u(I0D6sHq3K8EHnGhrC0I(target), I0D6sHq3K8EHnGhrC0I(source)))
                {
                    DNE7RRqa6eL4muFXyXZ(target, I0D6sHq3K8EHnGhrC0I(source));
                }
            }
            catch
            {
            }
            try
            {
                if (T2Bw3ad8QSeUwwyBTcq(target) != T2Bw3ad8QSeUwwyBTcq(source))
                {
                    v6NBwOdHxDKdY5HsPqU(target, T2Bw3ad8QSeUwwyBTcq(source));
                }
            }
            catch
            {
            }
            try
            {
                taF4IRqpa9jjPas1kgg(target, oB3YCMqTLmpTIZ1eNp0(source));
            }
            catch
            {
            }
            try
            {
                o8U3Qq0a9Qu2MaeB1wb(target, Jw7ZFiqeVTfRqUfSNPJ(source));
            }
            catch
            {
            }
            try
            {
                if (xEErNFRet4ox929cv2u(VfDPS7dfaXevVrcvoNl(target), VfDPS7dfaXevVrcvoNl(source)))
                {
                    Spc5OAdtBbhLfMkUxuY(target, VfDPS7dfaXevVrcvoNl(source));
                }
            }
            catch
            {
            }
            try
            {
                if (hoNbCO0ciadClcau0Y5(vMtEC8dMdq1R6Xvskwf(target), vMtEC8dMdq1R6Xvskwf(source)))
                {
                    CD9SBEdhW7pkXsU1gTJ(target, vMtEC8dMdq1R6Xvskwf(source));
                }
            }
            catch
            {
            }
            try
            {
                if (x4mqnddD2Rcdi42o5jY(target) != x4mqnddD2Rcdi42o5jY(source))
                {
                    opRrpxdbxV3w4P3JbuD(target, x4mqnddD2Rcdi42o5jY(source));
                }
            }
            catch
            {
            }
            try
            {
                if (xEErNFRet4ox929cv2u(AyHBSmdcxbh1Vt4Tu0s(target), AyHBSmdcxbh1Vt4Tu0s(source)))
                {
                    KGPhbXdrjRpV7YW74P4(target, AyHBSmdcxbh1Vt4Tu0s(source));
                }
            }
            catch
            {
            }
            try
            {
                if (target.ActualWork != source.ActualWork)
                {
                    target.ActualWork = source.ActualWork;
                }
            }
            catch
            {
            }
            try
            {
                if (xEErNFRet4ox929cv2u(Xm9rsmd7B623acReb9W(target), Xm9rsmd7B623acReb9W(source)))
                {
                    OfY98ddnIBE7jq1ejIw(target, Xm9rsmd7B623acReb9W(source));
                }
            }
            catch
            {
            }
            try
            {
                TpaJRPdCaj2A1CbVufr(target, RNa48rdSU5QFY2BsSdK(source));
            }
            catch
            {
            }
            try
            {
                if (target.CompleteDate != source.CompleteDate)
                {
                    target.CompleteDate = source.CompleteDate;
                }
            }
            catch
            {
            }
            try
            {
                tSZdY9dOVfG8qSsvNn0(target, VIB2cldArmgtf7yDpdN(source));
            }
            catch
            {
            }
            try
            {
                if (target.DueDate != source.DueDate)
                {
                    target.DueDate = source.DueDate;
                }
            }
            catch
            {
            }
            try
            {
                if (xEErNFRet4ox929cv2u(FP7DYndofyySo3iR56N(target), FP7DYndofyySo3iR56N(source)))
                {
                    F5bgJVdlgle9daJHpsO(target, FP7DYndofyySo3iR56N(source));
                }
            }
            catch
            {
            }
            try
            {
                if (f6a1HsdNfxQuG4F0voj(target) != f6a1HsdNfxQuG4F0voj(source))
                {
                    bBGyOBdv1tvLmBGuRGw(target, f6a1HsdNfxQuG4F0voj(source));
                }
            }
            catch
            {
            }
            try
            {
                DeE9xrd2osacUPMRAf9(target, PydHIMdTHaH5yD80dQT(source));
            }
            catch
            {
            }
            try
            {
                if (target.StartDate != source.StartDate)
                {
                    target.StartDate = source.StartDate;
                }
            }
            catch
            {
            }
            try
            {
                z3AJy4dVrIsh11AoYir(target, fGRdImdEC4bRgSBBSgj(source));
            }
            catch
            {
            }
            try
            {
                if (target.TotalWork != source.TotalWork)
                {
                    target.TotalWork = source.TotalWork;
                }
            }
            catch
            {
            }
        }
    }
}
