/*
 * Defines plain data classes that have only public get/set properties and no behavior. No class
 * validates or derives a value, so each property keeps whatever its setter last received. String
 * and list properties start as null, and numeric ones start at zero. ProductDet is the only class
 * that nests another, holding its images as a list of PrdImg. Fields with the same name have
 * different types across classes, such as BILLNO and BILLDATE, so copying between classes needs
 * explicit conversion.
 */
using System;
using System.Collections.Generic;

namespace TelviVex
{
    /// <summary>
    /// No rule limits the byte IMAGEYESNO to 0 or 1; it accepts any value from 0 to 255.
    /// </summary>
    public class Tables
    {
        public int CCODE { get; set; }
        public string NAME { get; set; }
        public int CNT { get; set; }
        public string PRD_IMAGE { get; set; }
        public byte IMAGEYESNO { get; set; }
    }

    public class ProductDet
    {
        public string PRD_CODE { get; set; }
        public string PRD_NAME { get; set; }
        /// <summary>
        /// RATE, GSTTAX, MCARTON, MOQ and BALANCE are floats, so fractional values keep only about
        /// seven significant digits; INNERPACK is the only int.
        /// </summary>
        public float RATE { get; set; }
        public string IMG { get; set; }
        public string TIMG { get; set; }
        /// <summary>
        /// IMG1, IMG2 and IMG3 each have a similarly numbered IMAGEYESNO byte, but nothing ties a
        /// flag to its string.
        /// </summary>
        public string IMG1 { get; set; }
        public string IMG2 { get; set; }
        public string IMG3 { get; set; }
        public byte IMAGEYESNO { get; set; }
        public byte IMAGEYESNO1 { get; set; }
        public byte IMAGEYESNO2 { get; set; }
        public byte IMAGEYESNO3 { get; set; }
        public string CATEGORY { get; set; }
        public string SUBCATG { get; set; }
        public string HSN_SC { get; set; }
        public float GSTTAX { get; set; }
        public string PRD_UNIT { get; set; }
        public float MCARTON { get; set; }
        public int INNERPACK { get; set; }
        public float MOQ { get; set; }
        public float BALANCE { get; set; }
        public string PRD_DESC { get; set; }
        public string IMGPATH { get; set; }
        public string IMGEXTN { get; set; }
        /// <summary>
        /// This stays null, not an empty list, until something assigns it, so check it before
        /// enumerating.
        /// </summary>
        public IList<PrdImg> PIMG { get; set; }
    }

    public class PrdImg
    {
        /// <summary>
        /// PRD_CODE and PRD_CODE1 are independent strings; no rule keeps either equal to the owning
        /// ProductDet's PRD_CODE.
        /// </summary>
        public string PRD_CODE { get; set; }
        public string PRD_CODE1 { get; set; }
        public string PRD_IMG { get; set; }
    }

    public class CartDetail
    {
        public long BILLNO { get; set; }
        public string UNID { get; set; }
        /// <summary>
        /// BILLDATE is a string here, unlike BookDet's DateTime, so no date format is checked on
        /// assignment.
        /// </summary>
        public string BILLDATE { get; set; }
        public string PRD_CODE { get; set; }
        public string PRD_NAME { get; set; }
        public string REMARKS { get; set; }
        public int QUANTITY { get; set; }
        public string PRD_UNIT { get; set; }
        public float RATE { get; set; }
        public float AMOUNT { get; set; }
        public string STATUS { get; set; }
        /// <summary>
        /// AMT and AMOUNT are set independently, so the text need not match the number, and neither
        /// is computed from RATE and QUANTITY.
        /// </summary>
        public string AMT { get; set; }
        public string TIMG { get; set; }
        public float MOQ { get; set; }
        public float BALANCE { get; set; }
    }

    public class BookDet
    {
        public long BILLNO { get; set; }
        public string UNID { get; set; }
        /// <summary>
        /// This DateTime defaults to DateTime.MinValue, and the separate BDATE string is not kept
        /// in step with it.
        /// </summary>
        public DateTime BILLDATE { get; set; }
        public string BDATE { get; set; }
        public string PRD_CODE { get; set; }
        public string PRD_NAME { get; set; }
        public string REMARKS { get; set; }
        public int QUANTITY { get; set; }
        public string PRD_UNIT { get; set; }
        public float RATE { get; set; }
        public float AMOUNT { get; set; }
        public string STATUS { get; set; }
        public string COMMENT { get; set; }
        /// <summary>
        /// QTY is a string next to the int QUANTITY, and the two are not synchronized.
        /// </summary>
        public string QTY { get; set; }
        public string TIMG { get; set; }
        public string VCHKEY { get; set; }
        public string VCH { get; set; }
    }

    public class DispDet
    {
        public string UNID { get; set; }
        public string COMPCODE { get; set; }
        public string TYPE { get; set; }
        public string AY { get; set; }
        /// <summary>
        /// BILLNO is a short here, with a maximum of 32767, so assigning the long BILLNO from
        /// CartDetail or BookDet needs an explicit cast.
        /// </summary>
        public short BILLNO { get; set; }
        public string SUFFIX { get; set; }
        public string BILLDATE { get; set; }
        public string VCHNO { get; set; }
        public string PAR_CODE { get; set; }
        public string PAR_NAME { get; set; }
        /// <summary>
        /// OF1 through OF10 are ten unconstrained strings, and any of them may be null.
        /// </summary>
        public string OF1 { get; set; }
        public string OF2 { get; set; }
        public string OF3 { get; set; }
        public string OF4 { get; set; }
        public string OF5 { get; set; }
        public string OF6 { get; set; }
        public string OF7 { get; set; }
        public string OF8 { get; set; }
        public string OF9 { get; set; }
        public string OF10 { get; set; }
        public int SER_NO { get; set; }
        public string PRD_CODE { get; set; }
        public string PRD_NAME { get; set; }
        public string REMARKS { get; set; }
        public string QTY { get; set; }
        public int QUANTITY { get; set; }
        public string PRD_UNIT { get; set; }
        public float RATE { get; set; }
        public float AMOUNT { get; set; }
        public string TIMG { get; set; }
        public string NARRATION { get; set; }
        public float BALAMT { get; set; }
        public string VCHKEY { get; set; }
    }

    public class LedgerDet
    {
        public string UNID { get; set; }
        public string COMPCODE { get; set; }
        public string TYPE { get; set; }
        public string AY { get; set; }
        public short BILLNO { get; set; }
        public string SUFFIX { get; set; }
        public int SER_NO { get; set; }
        public string BILLDATE { get; set; }
        public string CHEQUENO { get; set; }
        public string VCHNO { get; set; }
        public string VCHKEY { get; set; }
        public string PAR_CODE { get; set; }
        public string PAR_NAME { get; set; }
        public string NARRATION { get; set; }
        /// <summary>
        /// DEBIT, CREDIT and OPNBAL are stored separately, and the class derives no balance from
        /// them.
        /// </summary>
        public float DEBIT { get; set; }
        public float CREDIT { get; set; }
        public float OPNBAL { get; set; }
        public string FYDATE { get; set; }
    }

    public class Company
    {
        /// <summary>
        /// Every member is a string, so contact values keep whatever text is assigned and nothing
        /// checks their format.
        /// </summary>
        public string COMPNAME { get; set; }
        public string CALLNO { get; set; }
        public string CONTACT { get; set; }
        public string TELNO1 { get; set; }
        public string MOBNO { get; set; }
        public string WEB { get; set; }
        public string EMAIL { get; set; }
    }
}
