/*
 * Lists every product the game sells, grouped as six coin packs, eleven bank products, eleven
 * recoup products, one starter product, four sales and three limited sales.
 */
namespace Cross.Android
{
    /// <summary>
    /// Every product on sale; each name is its store product id.
    /// </summary>
    public enum BillingProductId
    {
        /// <summary>
        /// No values are given, so each member's number is its position counted from 0:
        /// casino_slot_coin_1 is 0 and casino_slot_limited_sale_3 is 35. Inserting or reordering
        /// members shifts the number of every member after them.
        /// </summary>
        casino_slot_coin_1,
        casino_slot_coin_2,
        casino_slot_coin_3,
        casino_slot_coin_4,
        casino_slot_coin_5,
        casino_slot_coin_6,
        casino_slot_bank_1,
        casino_slot_bank_2,
        casino_slot_bank_3,
        casino_slot_bank_4,
        casino_slot_bank_5,
        casino_slot_bank_6,
        casino_slot_bank_7,
        casino_slot_bank_8,
        casino_slot_bank_9,
        casino_slot_bank_10,
        casino_slot_bank_11,
        casino_slot_recoup_1,
        casino_slot_recoup_2,
        casino_slot_recoup_3,
        casino_slot_recoup_4,
        casino_slot_recoup_5,
        casino_slot_recoup_6,
        casino_slot_recoup_7,
        casino_slot_recoup_8,
        casino_slot_recoup_9,
        casino_slot_recoup_10,
        casino_slot_recoup_11,
        casino_slot_starter,
        casino_slot_sale_1,
        casino_slot_sale_2,
        casino_slot_sale_3,
        casino_slot_sale_4,
        casino_slot_limited_sale_1,
        casino_slot_limited_sale_2,
        casino_slot_limited_sale_3,
    }
}
