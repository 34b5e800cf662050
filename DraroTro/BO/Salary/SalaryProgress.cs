/*
 * Holds one progress record for a salary batch: stage number, status byte, user and last change
 * time.
 */
using System;

namespace DraroTro.BO.Salary
{
    public class SalaryProgress
    {
        public int BatchId { get; set; }
        public DateTime LastModified { get; set; }
        public string ProcessName { get; set; }
        public int ProcessStage { get; set; }
        public byte ProcessStatus { get; set; }
        public int UserId { get; set; }
    }
}
