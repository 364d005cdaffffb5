/*
 * Splits a 0–100 progress bar across the steps of an event download. Event metadata counts as
 * three steps, and orders, SEE barcodes, external barcodes and scans each add one step per page of
 * data. Each category is first given a 100 share divided among its pages, then every share is
 * scaled by 100 over the total weight of all active categories. For example, 50,000 orders with
 * page size 20,000 and nothing else: the weight is 200, metadata steps are 33.33/200*100 ≈ 16.67
 * each, orders take 3 pages of 16.67 each, and the total is 100.
 */
using AccessControl.Core.Providers.Interfaces;

namespace AccessControl.Core.Providers
{
    public class PercentageProgressProvider : IPercentageProgressProvider
    {
        public (double startPercentage, double eventMetaDataIncrement, double orderIncrement, double seeBarcodeIncrement, double externalBarcodeIncrement, double scanIncrement) DecideIncrements(
            int totalOrders,
            int seeBarcodes,
            int externalBarcodes,
            int totalScans,
            int ordersPageSize,
            int seeBarcodesPageSize,
            int externalBarcodesPageSize,
            int scansPageSize)
        {
            // The base 100 is the metadata category; each category with a non-zero count adds 100.
            double numbersOfProcesses = 100 + (totalOrders > 0 ? 100 : 0) + (seeBarcodes > 0 ? 100 : 0) + (externalBarcodes > 0 ? 100 : 0) + (totalScans > 0 ? 100 : 0);
            var totalPercentagePerPage = 100.0 / 3;
            var orders = GetAsPercentage(ordersPageSize, totalOrders);
            var seeBarcodesP = GetAsPercentage(seeBarcodesPageSize, seeBarcodes);
            var externalBarcodesP = GetAsPercentage(externalBarcodesPageSize, externalBarcodes);
            var ticketScans = GetAsPercentage(scansPageSize, totalScans);

            totalPercentagePerPage = totalPercentagePerPage / numbersOfProcesses * 100;

            orders.percentage = orders.percentage / numbersOfProcesses * 100;
            seeBarcodesP.percentage = seeBarcodesP.percentage / numbersOfProcesses * 100;
            externalBarcodesP.percentage = externalBarcodesP.percentage / numbersOfProcesses * 100;
            ticketScans.percentage = ticketScans.percentage / numbersOfProcesses * 100;

            var totalProgress = totalPercentagePerPage * 3 +
                (orders.percentage * orders.total) +
                (seeBarcodesP.percentage * seeBarcodesP.total) +
                (externalBarcodesP.percentage * externalBarcodesP.total) +
                (ticketScans.percentage * ticketScans.total);

            double remainingPercentage = 0;
            // Whatever the summed increments fall short of 100 is returned as the start
            // percentage; otherwise it is 0.
            if (totalProgress < 100)
            {
                var remaining = 100 - totalProgress;
                remainingPercentage += remaining;
            }

            return (remainingPercentage, totalPercentagePerPage, orders.percentage, seeBarcodesP.percentage, externalBarcodesP.percentage, ticketScans.percentage);
        }

        private (double percentage, int total) GetAsPercentage(double pageSize, double total)
        {
            if (total > 0)
            {
                // Gives the share per page and the page count; for example total 50,000 with page
                // size 20,000 makes 3 pages of 33.33 each.
                return (100 / Math.Ceiling(total / pageSize), (int)Math.Ceiling(total / pageSize));
            }

            return (0, 0);
        }

        public int DecidePageSize(int totalCount)
        {
            // The count is ignored; every category is paged at 20,000.
            return 20000;
        }
    }
}
