/*
 * Runs lookup queries through Npgsql against the database named by the PharmacyStore connection
 * string and returns each result as a DataTable. GetPOTemplatesNames and GetStore append their
 * criteria text straight after WHERE. The three word searches go through FillLike, which turns the
 * word into an upper-case contains pattern. Each query ends in Fill, which gives the command a
 * connection of its own.
 */
using System.Data;

namespace Cylaza.Mediware.CAS.Domain {
    public class PharmacyStoreBLL {
        public DataTable GetPOTemplatesNames(string criteria) {
            return Fill(new Npgsql.NpgsqlCommand("SELECT PO_SLNO, POC_TEMPLATENAME FROM PO_TERMS_TEMPLATE WHERE " + criteria));
        }

        public DataTable GetStore(string MhCode, string StCode, string criteria) {
            Npgsql.NpgsqlCommand cmd = new Npgsql.NpgsqlCommand("SELECT ST_CODE, PSC_DESC FROM PHARMACY_STORE WHERE " + criteria);
            // An empty MhCode or StCode adds no filter. A non-empty one must parse as an int, or
            // int.Parse throws. Each clause is joined with AND, so criteria must already be a
            // complete condition.
            if (MhCode != "") {
                cmd.CommandText += " AND MH_CODE = @MhCode";
                cmd.Parameters.AddWithValue("MhCode", int.Parse(MhCode));
            }

            if (StCode != "") {
                cmd.CommandText += " AND ST_CODE = @StCode";
                cmd.Parameters.AddWithValue("StCode", int.Parse(StCode));
            }

            return Fill(cmd);
        }

        public DataTable GetRacklist(string word) {
            return FillLike("SELECT RK_CODE, RKC_DESC FROM RACK WHERE UPPER(RKC_DESC) LIKE @word", word);
        }

        public DataTable GetPoPayment(string word) {
            return FillLike("SELECT PM_CODE, PMC_DESC FROM PO_PAYMENT_MODE WHERE UPPER(PMC_DESC) LIKE @word", word);
        }

        public DataTable GetWorkOrderMedicine(string word) {
            return FillLike("SELECT IT_CODE, ITC_DESC FROM WORK_ORDER_ITEM WHERE UPPER(ITC_DESC) LIKE @word", word);
        }

        private DataTable FillLike(string sql, string word) {
            Npgsql.NpgsqlCommand cmd = new Npgsql.NpgsqlCommand(sql);
            // Wildcards on both sides make this a contains match against the upper-cased column,
            // so word "ab" becomes "%AB%".
            cmd.Parameters.AddWithValue("word", "%" + word.ToUpper() + "%");
            return Fill(cmd);
        }

        private DataTable Fill(Npgsql.NpgsqlCommand cmd) {
            DataTable dt = new DataTable();
            // The connection is disposed once the adapter has filled the table.
            using (cmd.Connection = new Npgsql.NpgsqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["PharmacyStore"].ConnectionString)) {
                new Npgsql.NpgsqlDataAdapter(cmd).Fill(dt);
            }

            return dt;
        }
    }
}
