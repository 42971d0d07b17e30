/*
 * Holds one line of a C5Order: item, description, quantity, unit price, discount and amounts, plus
 * orderGUID and orderLineGUID keys. Its amounts are decimals stored as given; nothing here
 * multiplies qty by unitPrice or applies a discount.
 */
using ValsaTor.BC.Models.Responses;
using System;
using ValsaTor.BC.Models;

namespace ValsaTor.BC.Models {
    public class C5OrderLine {
        public string dataSet { get; set; }    
        public int rowNumber { get; set; }     
        public DateTime lastChanged { get; set; }  
        public int lineNo { get; set; }        
        public string description { get; set; }
        public decimal qty { get; set; }
        public decimal unitPrice { get; set; }
        public decimal amount { get; set; }
        public int slettet1 { get; set; }      
        /// <summary>
        /// lineDiscount is an int while lineDiscountAmount is a decimal, so only whole numbers fit
        /// the former.
        /// </summary>
        public int lineDiscount { get; set; }  
        public decimal lineDiscountAmount { get;set;}
        public string taxCode { get; set; }    
        public string currencyGUID { get; set; }   
        public decimal totalInclTax { get; set; }  
        public string lineComment { get; set; }    
        public string orderGUID { get; set; }  
        public string orderLineGUID { get; set; }  
        public string currency { get; set; }   
        public string itemnumber { get; set; } 
        public string orderforeginkey { get; set; }
        public string timestamp { get; set; }  
    }
}
