/*
 * Builds a predicate that matches a source image whose rbcs list holds the given cell.
 */
using System;

namespace ParasitemiaUI
{
    public static class Functional
    {
        public static Predicate<SourceImage> funcFindSrcImgByRBC(Types.RBC rbc) {
            return srcImg => srcImg.rbcs.Contains(rbc);
        }
    }
}
