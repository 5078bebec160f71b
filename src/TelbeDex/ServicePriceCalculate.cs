/*
 * Computes service prices. GbServicePriceLife keeps three GbServicePrice objects (quote, price and
 * cost), and for each it sets the neighborhood discount with UpdateNeighborhoodDiscountRate before
 * calling Calculate, which reads that rate. Calculate starts from a rounded base price and, for
 * each height option, applies the height rate, the hazard surcharge, the combined discounts and
 * any referral credit, then rounds and stores the result. The selected height becomes
 * price_in_dollar, and the discount text is rebuilt. GbValue and GbValueRange are plain value
 * holders with a unit string.
 */
using Com.Fenretix;
using System;

namespace TelbeDex
{
    public class GbValue
    {
        public decimal value = 0;
        public string unit = "";
    }

    public class GbValueRange
    {
        public decimal low = 0;

        public decimal high = 0;

        public decimal increment = 0;

        public string unit = "";

        public GbValueRange() { }

        public GbValueRange(decimal low, decimal high, decimal increment, string unit)
        {
            this.low = low;
            this.high = high;
            this.increment = increment;
            this.unit = unit;
        }
    };

    public class GbServicePriceLife
    {
        public GbServicePrice quote = new GbServicePrice();

        public GbServicePrice price = new GbServicePrice();

        public GbServicePrice cost = new GbServicePrice();

        public int live_neighbor_order_count = 0;

        /// <summary>
        /// Adds one to the stored neighbor count before pricing, so the quote shows the discount as
        /// if one more neighbor order existed. The other three methods add none.
        /// </summary>
        public void CalculateQuote()
        {
            quote.UpdateNeighborhoodDiscountRate(1);
            quote.Calculate(isCallFromGbServicePriceLife: true);
        }

        public void CalculateQuoteAfterOrder()
        {
            quote.UpdateNeighborhoodDiscountRate(0);
            quote.Calculate(isCallFromGbServicePriceLife: true);
        }

        public void CalculatePrice()
        {
            price.UpdateNeighborhoodDiscountRate(0);
            price.Calculate(isCallFromGbServicePriceLife: true);
            // Calculate has just reset finalPriceDescription, so this appends the price after the
            // discount text; for 42.8 it reads Price: $42.80.
            price.finalPriceDescription += "Price: " + price.price_in_dollar.ToString("$0.00");
        }

        public void CalculateCost()
        {
            cost.UpdateNeighborhoodDiscountRate(0);

            // Not apply customer promotion and referral credit
            cost.promotion_discount_rate.value = 0;
            // These writes stay on cost afterwards. With a promotion rate of zero, Calculate takes
            // the referral branch, and with a credit total of zero it applies nothing.
            cost.customer_referral_credit_total = 0;

            cost.Calculate(isCallFromGbServicePriceLife: true);

            // Apply provider Company Fee Rate
            cost.price_in_dollar = cost.price_in_dollar * (decimal.One - cost.companyFeeRate);
            // The fee is taken after all discounts: a 50.00 result with companyFeeRate 0.2 becomes
            // 40.00, which is then converted to cents again.
            cost.price_in_dollar = StringTools.ConvertDecimalToCents(cost.price_in_dollar);
        }
    }

    public class GbAutoServiceOrder
    {
        public bool isEnabled = false;

        public int minimumNeighborOrderCount;
    }

    public class GbServicePrice
    {
        public bool order_already_exist = false;

        public bool is_service_offered = false;

        public GbAutoServiceOrder auto_service_order = new GbAutoServiceOrder();

        public string job_service_type = "";

        public GbValue area_size = new GbValue();

        public GbValue hazard_surcharge_rate = new GbValue();

        /// <summary>
        /// Largest neighborhood discount, used for Mowing_X; other job types get half of it in
        /// UpdateNeighborhoodDiscountRate.
        /// </summary>
        protected static readonly decimal discount_rate_max_for_group_order = new decimal(0.2);

        protected static readonly decimal discount_rate_max_for_every_week_order = new decimal(0.2);

        public string promotion_code = "";

        // How many neighborhoos has ordered. Excluding this provider
        public int neighbor_order_counts = 0;

        public GbValue neighbor_discount_rate = new GbValue();

        public GbValue promotion_discount_rate = new GbValue();

        // For Mowing_X, some customers would like to have service every week only.
        // If last task has done after 7 days, discount 20% off;
        // If last task has done after 14 days, discount 0% off.
        // If last task has done after 7 to 14 days, linear interpolation in between.
        public int days_since_work_done = 1000;

        public GbValue seven_days_discount_rate = new GbValue();

        /// <summary>
        /// Calculate loops up to servicePrice_height_count and indexes height_price_rate_2 and
        /// quote_by_height_2 with it, so those arrays must keep at least that many entries.
        /// </summary>
        public const int servicePrice_area_rate_count = 3;

        // Three kind of grass condition. 
        // 1) Normal is the best;
        // 2) Overgrow is fair
        // 3) Jungle is the worst 
        public GbValue[] area_price_rate_3 =
        {
            new GbValue(),
            new GbValue(),
            new GbValue()
        };

        public const int servicePrice_height_count = 2;

        // Two kind of height selection
        public GbValue[] height_price_rate_2 =
        {
            new GbValue(),
            new GbValue()
        };

        public GbValue[] quote_by_height_2 =
        {
            new GbValue(),
            new GbValue()
        };

        public GbValue tax_rate = new GbValue();

        public GbValue referral_credit_applied = new GbValue();

        public string overlayTextOnJobTypeIcon = "";

        public string serviceDescription = "";

        public string discountDescription = "";

        public string discountDescriptionSmallFont = "";

        public string message_popup = "";

        public string finalPriceDescription = "";

        public int quote_by_height_selected = 0;

        public decimal base_price = new decimal(0);

        public decimal price_in_dollar = new decimal(0);

        public decimal companyFeeRate = new decimal(0);

        public decimal customer_referral_credit_total = new decimal(0);

        /// <summary>
        /// Delegates to PriceCalculationHelper with the job type, the three area rates and the area
        /// size, then stores the result converted to cents. Every height quote starts from this
        /// same base.
        /// </summary>
        public void CalculateBasePrice()
        {
            decimal baseDecimal = PriceCalculationHelper.calculateBasePrice(
                job_service_type, this.area_price_rate_3, this.area_size.value);

            base_price = StringTools.ConvertDecimalToCents(baseDecimal);
        }

        /// <summary>
        /// Throws unless passed true; the GbServicePriceLife methods pass true after setting the
        /// neighborhood rate. Example: base 40, height rate 0.25 and hazard 0.1 give 55; a 0.04
        /// neighbor rate makes that 52.8; with no promotion and 10 of credit, the stored quote is
        /// 42.80.
        /// </summary>
        public void Calculate(bool isCallFromGbServicePriceLife)
        {
            if (!isCallFromGbServicePriceLife)
                throw new Exception("Calculate(bool isCallFromGbServicePriceLife) = false");

            CalculateBasePrice();

            // Quote by height
            for (int i = 0; i < servicePrice_height_count; ++i)
            {
                // Height rate
                decimal price = base_price * (new decimal(1) + this.height_price_rate_2[i].value);

                // Hazard surcharge rate
                price *= new decimal(1) + this.hazard_surcharge_rate.value;

                // Seven days discount
                int SevenDays = 7;
                // The seven-day rate does not depend on the height index, so each pass computes
                // the same value.
                if (days_since_work_done <= SevenDays)
                {
                    seven_days_discount_rate.value = discount_rate_max_for_every_week_order;
                }
                else
                {
                    // Above seven days, the rate drops by a seventh of the maximum per day. At 10
                    // days it is 0.2 - 3 × 0.2 / 7 ≈ 0.1143, at 14 days it is zero, and the
                    // default of 1000 goes negative and is clamped to zero.
                    seven_days_discount_rate.value = discount_rate_max_for_every_week_order -
                        (decimal)(days_since_work_done - SevenDays) *
                        discount_rate_max_for_every_week_order / (decimal)SevenDays;

                    if (seven_days_discount_rate.value < decimal.Zero)
                        seven_days_discount_rate.value = decimal.Zero;
                }

                // Total discount rate
                decimal total_discount_rate =
                    neighbor_discount_rate.value +
                    promotion_discount_rate.value +
                    seven_days_discount_rate.value;

                // Capping the sum at one keeps the multiplier below from going negative.
                if (total_discount_rate > new decimal(1))
                    total_discount_rate = new decimal(1);

                // Net price
                price *= decimal.One - total_discount_rate;

                // Referral credit is used only when the promotion rate is zero, and never more
                // than the net price. Each height applies the full credit total on its own, so
                // after the loop this field holds the last height's value.
                if (promotion_discount_rate.value == decimal.Zero)
                {
                    if (price >= customer_referral_credit_total)
                        referral_credit_applied.value = customer_referral_credit_total;
                    else
                        referral_credit_applied.value = price;

                    referral_credit_applied.unit = "$";

                    price -= referral_credit_applied.value;
                }
                else
                    referral_credit_applied.value = decimal.Zero;

                // Prevent the IPad crush
                if (price < decimal.Zero)
                    price = decimal.Zero;

                // Round
                price = StringTools.ConvertDecimalToCents(price);

                quote_by_height_2[i].value = price;
                quote_by_height_2[i].unit = height_price_rate_2[i].unit;
            }

            // In case that changed during the calculation process
            if (quote_by_height_selected < 0)
                quote_by_height_selected = 0;
            else if (quote_by_height_selected >= servicePrice_height_count)
                quote_by_height_selected = servicePrice_height_count - 1;

            // Price
            price_in_dollar = quote_by_height_2[quote_by_height_selected].value;

            // Description for Discount
            discountDescription = neighbor_order_counts + " neighbor(s) have ordered\r\n";

            // P2 prints a rate as a percentage with two decimals, 0.04 as 4.00%; the Replace
            // removes the space some cultures put before the sign.
            discountDescription += "Neighborhood Discount: " +
                string.Format("{0:P2}", neighbor_discount_rate.value)
                .Replace(" %", "%");

            discountDescription += "\r\nEvery Week Discount: " +
                string.Format("{0:P2}", seven_days_discount_rate.value)
                .Replace(" %", "%");

            if (promotion_discount_rate.value > decimal.Zero)
            {
                discountDescription += "\r\nPromotional Discount: " +
                string.Format("{0:P2}", promotion_discount_rate.value)
                    .Replace(" %", "%");
            }

            if (referral_credit_applied.value > decimal.Zero)
            {
                discountDescription += "\r\nCredits: " + referral_credit_applied.value.ToString("$0.00");

                // Shows the balance as the credit total minus the applied amount: 25 total with 10
                // applied shows $15.00.
                discountDescription += ", Balace: " + (customer_referral_credit_total - referral_credit_applied.value).ToString("$0.00");
            }
            else if (customer_referral_credit_total > decimal.Zero)
            {
                // Reached when credit exists but none was applied, which includes every case with
                // a nonzero promotion rate.
                discountDescription += "\r\nReferral Credits can't be used with other promotions";
            }

            if (neighbor_order_counts > 0)
            {
                // Set only when there are neighbor orders; otherwise the field keeps its earlier
                // value.
                overlayTextOnJobTypeIcon = neighbor_order_counts.ToString();
            }

            discountDescriptionSmallFont = "Neighborhood discount will be recalculate and applied automatically after work completed.";

            // Resets finalPriceDescription on each run, so any text a caller adds must be appended
            // after Calculate.
            finalPriceDescription = discountDescription + "\r\n";
        }

        /// <summary>
        /// Sets neighbor_discount_rate from the stored count plus the argument. The maximum is 0.2
        /// for Mowing_X, matched by enum name against job_service_type, and 0.1 otherwise. The
        /// remainder starts at the maximum and loses the fraction in color once per order beyond
        /// the first, and the discount is the amount lost. For Mowing_X, 1 order gives 0, 2 give
        /// 0.04 and 3 give 0.072, nearing 0.2 as orders grow.
        /// </summary>
        public void UpdateNeighborhoodDiscountRate(int additionalNeighborOrderCount)
        {
            // Update neighborhood discount
            int neighborOrderCount = neighbor_order_counts + additionalNeighborOrderCount;

            neighbor_discount_rate.value = decimal.Zero;

            decimal discount_rate_max;
            if (job_service_type == EnumJobServiceType.Mowing_X.ToString())
            {
                // For Mowing-X
                discount_rate_max = discount_rate_max_for_group_order;
            }
            else
            {
                // For Other jobs
                discount_rate_max = discount_rate_max_for_group_order * new decimal(0.5);
            }

            // Current discount_rate
            decimal discount_rate = discount_rate_max;

            decimal color = new decimal(0.2);

            for (int i = 2; i <= neighborOrderCount; ++i)
            {
                discount_rate -= discount_rate * color;
            }

            if (discount_rate < decimal.Zero)
                discount_rate = decimal.Zero;

            neighbor_discount_rate.value = discount_rate_max - discount_rate;
        }
    }
}
