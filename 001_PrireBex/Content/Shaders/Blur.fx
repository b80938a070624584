// Blurs the screen texture that BlurEffect draws through SpriteBatch by averaging four samples
// around each pixel.
sampler TextureSampler : register(s0);

float4 BlurPS(float4 color : COLOR0, float2 texCoord : TEXCOORD0) : COLOR0
{
    float2 step = float2(1.0 / 1280.0, 1.0 / 720.0);
    float4 sum = tex2D(TextureSampler, texCoord + float2(-step.x, -step.y));
    sum += tex2D(TextureSampler, texCoord + float2(step.x, -step.y));
    sum += tex2D(TextureSampler, texCoord + float2(-step.x, step.y));
    sum += tex2D(TextureSampler, texCoord + float2(step.x, step.y));
    return sum * 0.25 * color;
}

technique Blur
{
    pass Pass1
    {
        PixelShader = compile ps_2_0 BlurPS();
    }
}
